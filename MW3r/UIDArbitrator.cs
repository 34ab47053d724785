/*
 * Modal dialog for choosing a replacement unit ID (1 to 255) when the device's ID clashes with IDs
 * listed in ConflictingUID. ShowArbitrator first copies its arguments into static fields, and the
 * constructor reads them to fill the label, the text box and the list. ShowDialog then blocks
 * until the form closes. Typing or picking a list row updates the static SelectedUID, FormClosing
 * checks it, and ShowArbitrator returns it. The usb helper watches device-change messages on the
 * dialog's window, and when a matching device arrives or leaves it closes the dialog and passes
 * the event to FormMain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Text.RegularExpressions;
using MWLib;

namespace MW3r
{
    public partial class UIDArbitrator : Form
    {
        private FormMain formMain;
        /// <summary>
        /// Result slot read by ShowArbitrator after the dialog closes; "256" and "257" are also
        /// written here by FormClosing.
        /// </summary>
        public static String SelectedUID = "";
        /// <summary>
        /// The instance shown by ShowArbitrator; the USB handlers close the dialog through this
        /// field rather than through this.
        /// </summary>
        private static UIDArbitrator newArbitrator;
        /// <summary>
        /// Set by the OK button, by DialogResult.OK in FormClosing and by the USB handlers; it
        /// decides which FormClosing branch runs.
        /// </summary>
        private bool IsValSubmitted;
        private static string DeviceName = "";
        private static string Message = "";
        private static string Title = "";
        private static string SuggestedUID = "";
        private static string DeviceUID = "";
        /// <summary>
        /// Keys are unit IDs, with a leading '*' marking a running entry; values become row
        /// tooltips.
        /// </summary>
        private static SortedList<String, String> ConflictingUID;

        /// <summary>
        /// Per-form device watcher; it is bound to this form's window in OnHandleCreated.
        /// </summary>
        private usb usb = new usb();

        public UIDArbitrator(FormMain MainForm)
        {
            InitializeComponent();
            // Only hooks the events here; Windows registration waits for the window handle in
            // OnHandleCreated.
            RegisterForUSBEvents();
            formMain = MainForm;
            labelmsg.Text = Message;
            textBoxUID.Text = SuggestedUID;
            this.Text = Title;
            populateConflictingScripts();
        }

        /// <summary>
        /// The statics must be set before the constructor runs, because the constructor reads them.
        /// </summary>
        public static string ShowArbitrator(FormMain MainForm, string uid, string message, string title, string deviceName, string suggestedUID, SortedList<string, string> conflictingUID)
        {
            DeviceName = deviceName;
            Message = message;
            SuggestedUID = suggestedUID;
            ConflictingUID = conflictingUID;
            DeviceUID = uid;
            Title = title;
            newArbitrator = new UIDArbitrator(MainForm);
            // Blocks until FormClosing lets the form close.
            newArbitrator.ShowDialog();
            // closed, it would still take the device notifications registered for its window
            newArbitrator.Dispose();
            return SelectedUID;
        }

        /// <summary>
        /// Every window message goes through the usb parser first, so device arrival and removal
        /// events fire before normal handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            usb.ParseMessages(ref m);
            base.WndProc(ref m);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Handle is valid only from this point, so registration for device notifications
            // cannot happen in the constructor.
            usb.RegisterHandle(this.Handle);
        }

        /// <summary>
        /// Adds one row per key, with columns Device, Unit ID, Running and Conflict, which SubItems
        /// indexes 1 to 3 in listView1_SelectedIndexChanged rely on.
        /// </summary>
        private void populateConflictingScripts()
        {
            foreach (String uid in ConflictingUID.Keys)
            {
                ListViewItem item = new ListViewItem();
                item.Name = uid;
                item.Text = DeviceName;
                item.ToolTipText = ConflictingUID[uid];

                // A '*' key such as "*5" shows ID 5 as running; the row is marked conflicting only
                // if 5 equals DeviceUID. Keys without '*' are shown as neither running nor
                // conflicting.
                if (uid.StartsWith("*"))
                {
                    item.SubItems.Add(uid.Substring(1));
                    item.SubItems.Add("Yes");
                    if (uid.Substring(1) == DeviceUID)
                    {
                        item.SubItems.Add("Yes");
                    }
                    else
                    {
                        item.SubItems.Add("No");
                    }
                }
                else
                {
                    item.SubItems.Add(uid);
                    item.SubItems.Add("No");
                    item.SubItems.Add("No");
                }
                
                this.listView1.Items.Add(item);
                // Scrolls so the latest added row is visible.
                this.listView1.EnsureVisible(this.listView1.Items.Count - 1);
            }
        }

        /// <summary>
        /// Setting tb.Text below raises TextChanged again, but the second pass finds nothing to
        /// strip or cap, so it stops. For example "12a" becomes "12", and "300" becomes "255".
        /// </summary>
        private void textBoxUID_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;

            try
            {
                // Strips non-digits that paste can insert despite the KeyPress filter.
                tb.Text = Regex.Replace(((TextBox)sender).Text, "[^0-9]", "");
            }
            catch (Exception ex)
            {
                MW.LogErrorText(ex, true);
            }

            if (Util.IsNumeric(tb.Text))
            {
                try
                {
                    // MaxLength 3 keeps the text at most 999, which fits Int16.
                    if (Convert.ToInt16(tb.Text) > 255)
                    {
                        tb.Text = "255";
                    }
                    
                    SelectedUID = textBoxUID.Text;
                }
                catch (Exception ex)
                {
                    MW.LogErrorText(ex, true);
                }
            }
            else if (tb.Text == "")
            {
                // An empty box clears the result, so FormClosing's empty check can refuse OK.
                SelectedUID = "";
                this.toolTip1.Show("You cannot leave this field empty", this.labelUID, 3000);
            }
        }

        private void textBoxUID_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Allows digits and backspace (char 8) only; everything else is swallowed.
            if (char.IsDigit(e.KeyChar) | e.KeyChar == (char)8)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closing by the user without a submitted value asks Retry/Cancel and lets the form close
        /// with a sentinel. A submitted value is checked, and the close is cancelled if it is
        /// invalid.
        /// </summary>
        private void UIDArbitrator_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Mono closes the dialog of the OK button before the button's Click event
            if (this.DialogResult == DialogResult.OK) IsValSubmitted = true;
            // The Cancel button and the title-bar close both arrive as UserClosing with no
            // submission.
            if (e.CloseReason == CloseReason.UserClosing && IsValSubmitted == false)
            {
                string messageBoxText = "A valid Unit ID must be selected to continue.\r\nClick 'Retry' to check the Unit IDs again or click 'Cancel' to exit MacroWorks 3.1" ;
                DialogResult dialogResult = MessageBox.Show(this, messageBoxText, "Value not selected", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);

                // Both sentinels lie above the 255 cap enforced in textBoxUID_TextChanged, so the
                // caller can tell them apart from a real ID.
                if (dialogResult == DialogResult.Retry) 
                {
                        //Retry selection
                        SelectedUID = "256";
                       
                }
                else if (dialogResult == DialogResult.Cancel)
                {
                        //Exit MW3
                    SelectedUID = "257";
                    
                }
            }
            else if (IsValSubmitted == true)
            {
                // Rejects any ID that matches a running ('*') key. For example, with key "*7",
                // typing 7 resets the box to SuggestedUID and keeps the dialog open.
                foreach (String uid in ConflictingUID.Keys)
                {
                    if (uid.StartsWith("*"))
                    {
                        if (uid.Substring(1) == SelectedUID)
                        {
                            String messageBoxText = "You can not select the conflicting Unit ID: " + SelectedUID + "\r\nA valid Unit ID must be selected to continue.";
                            DialogResult dialogResult = MessageBox.Show(this, messageBoxText, "Conflicting Unit ID Selected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                            if (dialogResult == DialogResult.OK)
                            {
                                textBoxUID.Text = SuggestedUID;
                                // Keeps the dialog open so the user can choose again.
                                e.Cancel = true;
                            }

                            break;
                        }
                    }
                }

                // Runs even after the conflict check above has already cancelled the close.
                if (string.IsNullOrEmpty(SelectedUID))
                {
                    String messageBoxText = "You have not selected a Unit ID.\r\nA valid Unit ID must be selected to continue.";
                    DialogResult dialogResult = MessageBox.Show(this, messageBoxText, "No Unit ID Selected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    if (dialogResult == DialogResult.OK)
                    {
                        textBoxUID.Text = SuggestedUID;
                        e.Cancel = true;
                    }
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            IsValSubmitted = true;
        }

        /// <summary>
        /// Picking a running row is undone; any other row copies its ID into the text box, which
        /// triggers the usual validation there.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 1)
            {
                // Index 2 is the Running column; index 0 is the Device text.
                if (listView1.SelectedItems[0].SubItems[2].Text == "Yes")
                {
                    listView1.SelectedItems[0].Selected = false;
                }
                else
                {
                    textBoxUID.Text = listView1.SelectedItems[0].SubItems[1].Text;
                }
            }
        }

        private void RegisterForUSBEvents()
        {
            usb.OnDeviceArrived += new EventHandler(OnDeviceArrived);
            usb.OnDeviceRemoved += new EventHandler(OnDeviceRemoved);
        }

        /// <summary>
        /// The sender is the boxed product id that usb.ParseMessages passes.
        /// </summary>
        private void OnDeviceArrived(object sender, EventArgs e)
        {
            // Routes the resulting close through the validation branch instead of the Retry/Cancel
            // prompt.
            IsValSubmitted = true;
            formMain.cancelInitilization = true;
            // FormMain's handler runs on a separate thread, so this window-message handler can
            // return and close the modal dialog.
            new Thread(() => 
            { 
                formMain.OnDeviceArrived(sender, e);
            }).Start();
            
            // Closing ends ShowDialog in ShowArbitrator, which then returns the current
            // SelectedUID.
            newArbitrator.Close();
        }

        private void OnDeviceRemoved(object sender, EventArgs e)
        {
            IsValSubmitted = true;
            formMain.cancelInitilization = true;
            new Thread(() => 
            { 
                formMain.OnDeviceRemoved(sender, e);
            }).Start();
            
            newArbitrator.Close();
        }

        /// <summary>
        /// Ends in FormClosing as a user close, which leads to the Retry/Cancel prompt.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Turns WM_DEVICECHANGE messages for HID interfaces whose name contains vid_05f3 into
    /// OnDeviceArrived or OnDeviceRemoved events, with the product id as sender. Interfaces mi_01
    /// to mi_03 are skipped, so each device raises an event for its other interfaces only.
    /// </summary>
    class usb
    {

        /// <summary>
        /// Matches the layout in the message's LParam: size, device type, reserved field, class
        /// GUID, then a 260-character name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public System.UInt32 dbcc_size;
            public System.UInt32 dbcc_devicetype;
            public System.UInt32 dbcc_reserved;
            public Guid dbcc_classguid;
            /// <summary>
            /// The interface path is read from here to find the vendor, interface and product
            /// tokens.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string dbcc_name1;
        }

        public const int DBT_DEVTYP_OEM = 0;
        public const int DBT_DEVTYP_DEVNODE = 1;
        public const int DBT_DEVTYP_VOLUME = 2;
        public const int DBT_DEVTYP_PORT = 3;
        public const int DBT_DEVTYP_NET = 4;
        public const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        [Description("The event that occurs when a usb hid device is found on the bus"), Category("Embedded Event"), DisplayName("OnDeviceArrived")]
        public event System.EventHandler OnDeviceArrived;
        [Description("The event that occurs when a usb hid device is removed from the bus"), Category("Embedded Event"), DisplayName("OnDeviceRemoved")]
        public event System.EventHandler OnDeviceRemoved;

        private int product_id;
        private int vendor_id;
        private System.Guid device_class;
        /// <summary>
        /// Notification registration returned by Win32Usb; it is kept here after RegisterHandle.
        /// </summary>
        private IntPtr usb_event_handle;
        private IntPtr handle;

        // Accessor for setting the event so it can be registered for device arrival/removal
        public void RegisterHandle(IntPtr Handle)
        {
            // Registers for the HID class set by the constructor.
            this.usb_event_handle = Win32Usb.RegisterForUsbEvents(Handle, this.device_class);
            this.handle = Handle;
        }

        // Parse Messages for the event we requested
        // Device add/remove messages: http://msdn.microsoft.com/en-us/library/aa363480(VS.85).aspx
        // Device add/remove struct: http://msdn.microsoft.com/en-us/library/aa363244(VS.85).aspx
        public void ParseMessages(ref Message m)
        {
            
     	    // WM_DEVICECHANGE (message etc. refer)  http://msdn.microsoft.com/en-us/library/aa363480(VS.85).aspx
            #pragma warning disable S1481
     		if (m.Msg == 0x219) { // 537
     	        switch(m.WParam.ToInt32())
     	        {
     	            case 0x8000: // DBT_DEVICEARRIVAL (enumeration) http://msdn.microsoft.com/en-us/library/aa363204(VS.85).aspx
    					// 1) Check to see if the device interface is a HID device interface                   
    					if (OnDeviceArrived != null)
    					{                            
                            // Offset 4 skips dbcc_size and reads dbcc_devicetype, so the full
                            // structure is marshalled only for device interfaces (type 5).
                            int devType = Marshal.ReadInt32(m.LParam, 4);
    						if (devType == usb.DBT_DEVTYP_DEVICEINTERFACE)
        					{
    							DEV_BROADCAST_DEVICEINTERFACE devInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));    							
    							// 2) Check to see if the interface is a HID device
    							string device_name = devInterface.dbcc_name1.ToLower();
                                // Lower-casing first makes these substring checks
                                // case-insensitive.
                                if (device_name.Contains("vid_05f3") && !(device_name.Contains("mi_01") || device_name.Contains("mi_02") || device_name.Contains("mi_03")))
    							{
    								// Get Pid
    								int pid_start = device_name.IndexOf("&pid_") + 5; // Check for &pid_ then move past it 
    								// Takes the 4 characters after "&pid_" as hex. For example,
    								// "...vid_05f3&pid_00ff..." gives 255.
    								System.Int32 pid = Int32.Parse(device_name.Substring(pid_start, 4), System.Globalization.NumberStyles.AllowHexSpecifier); // Parse the pid assuming hex																	
    								OnDeviceArrived(pid, new EventArgs()); // Fire the event saying we found a device we are interested in
    							}
							}
						}
     	                break;
     	            case 0x8004: //DBT_DEVICEREMOVECOMPLETE
     	                // Same filtering and product id parsing as the arrival case.
     	                if (OnDeviceRemoved != null)
                            {
                            int devType = Marshal.ReadInt32(m.LParam, 4);
                            if (devType == usb.DBT_DEVTYP_DEVICEINTERFACE)
                            {
                                DEV_BROADCAST_DEVICEINTERFACE devInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                                string device_name = devInterface.dbcc_name1.ToLower();
                                if (device_name.Contains("vid_05f3") && !(device_name.Contains("mi_01") || device_name.Contains("mi_02") || device_name.Contains("mi_03")))
                                {
                                    int pid_start = device_name.IndexOf("&pid_") + 5; // Check for &pid_ then move past it 
                                    System.Int32 pid = Int32.Parse(device_name.Substring(pid_start, 4), System.Globalization.NumberStyles.AllowHexSpecifier); // Parse the pid assuming hex 
                                    OnDeviceRemoved(pid, new EventArgs());
                                }
                            }
                        }
     	                break;
     	        }
     	    }
            #pragma warning restore S1481
        }

        /// <summary>
        /// Sets up HID device-class watching; Win32Usb.HIDGuid is the class later passed to
        /// RegisterHandle.
        /// </summary>
        public usb()
     	{ 
     		this.product_id = 0;
     		this.vendor_id = 0;
     		this.device_class = Win32Usb.HIDGuid;
     	}
        /// <summary>
        /// Sets the same defaults as the parameterless constructor.
        /// </summary>
        public usb(IContainer container)
     	{ 
     		this.product_id = 0;
     		this.vendor_id = 0;
     		this.device_class = Win32Usb.HIDGuid;
     	}

    }


}
