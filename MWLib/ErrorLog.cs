using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace MWLib
{
    /// <summary>
    /// This class will implement the Error logging functionalities for an applicatoion.
    /// </summary>
    public class ErrorLog
    {

        /// <summary>
        /// Property to Get/Set LogFilePath.
        /// </summary>
        public static string LogFilePath
        {
            get { return ErrorLog.strLogFilePath; }
            set { ErrorLog.strLogFilePath = value; }
        }

        public ErrorLog()
        {
        }

        /// <summary>
        /// This function permits to set the LOG File path and will implement fuctionality.
        /// </summary>
        /// <param name="objException">Object of type exception will be used to log details.</param>
        /// <returns>Returns boolean</returns>
       public static bool ErrorRoutine(string logType, Exception objException, bool handled)
        {
            try
            {
                if(logType == "2")
                {
                    string logName = "MacroWorks 3";
                    if (!EventLog.SourceExists(logName))
                    {
                        //No Need that will set the source to the variable should be unique.
                        EventLog.CreateEventSource(logName, logName);
                    }

                    using EventLog eventLog = new EventLog();
                    eventLog.Source = logName;
                    eventLog.WriteEntry(objException.Message, EventLogEntryType.Error);
                }
                else if(logType == "1")
                {
                    if (!CustomErrorRoutine(objException, handled))
                        return false;
                }
                else
                {
                    if (!CustomMessageRoutine(objException.Message))
                        return false;
                }
                


                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// This function permits to set the LOG File path and will implement fuctionality.
        /// </summary>
        /// <param name="objException">Object of type exception will be used to log details.</param>
        /// <returns>Returns boolean</returns>
        private static bool CustomErrorRoutine(Exception objException, bool handled)
        {
            string strPathName = string.Empty;
            if (strLogFilePath.Equals(string.Empty))
            {
                strPathName = ErrorLog.GetLogFilePath();
            }
            else
            {
                if (!File.Exists(strLogFilePath))
                {
                    if (!ErrorLog.CheckDirectory(strLogFilePath))
                        return false;

                    FileStream fsFile = new FileStream(strLogFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    fsFile.Close();
                }
                strPathName = strLogFilePath;
            }

            return WriteErrorLog(strPathName, objException, handled);
        }

        /// <summary>
        /// Implements logfile functionality and writes the exception related information to a LOG file.
        /// </summary>
        /// <param name="strPathName">Path where the LOG file resides.</param>
        /// <param name="objException">Object of type Exception.</param>
        /// <returns></returns>
        private static bool WriteErrorLog(string strPathName, Exception objException, bool handled)
        {
            bool bReturn = false;
            string strLogText = string.Empty;

            try
            {
                sw = new StreamWriter(strPathName, true);
                if (null != objException.Source)
                {
                    sw.WriteLine("Source       : " + objException.Source.Trim());
                }
                if (objException.TargetSite != null)
                {
                    sw.WriteLine("Method      : " + objException.TargetSite.Name);
                }

                sw.WriteLine("Date          : " + System.DateTime.Now.ToShortDateString());
                sw.WriteLine("Time          : " + System.DateTime.Now.ToLongTimeString());
                sw.WriteLine("Computer   : " + System.Net.Dns.GetHostName());
                if (null != objException.Message)
                {
                    sw.WriteLine("Error          : " + objException.Message.Trim());
                }
                sw.WriteLine("MW3          : v." + MW.APPVERSION);
                sw.WriteLine("Handled     : " + Convert.ToString(handled).Trim());
                if (null != objException.StackTrace)
                {
                    sw.WriteLine("Stack Trace : " + objException.StackTrace.Trim());
                }
                if (null != objException.Message)
                {
                    sw.WriteLine("Message : " + objException.Message);
                }
                sw.WriteLine("<<--------------------------------------------------------------------------------------------------->>");
                sw.Flush();
                sw.Close();
                bReturn = true;
            }
            catch (Exception ex)
            {
                bReturn = false;
            }
            return bReturn;

        }

        /// <summary>
        /// This function permits to set the LOG File path and will implement fuctionality.
        /// </summary>
        /// <param name="message">Message that will be logged.</param>
        /// <returns>Returns boolean</returns>
        private static bool CustomMessageRoutine(string message)
        {
            string strPathName = string.Empty;
            if (strLogFilePath.Equals(string.Empty))
            {
                strPathName = ErrorLog.GetLogFilePath();
            }
            else
            {
                if (!File.Exists(strLogFilePath))
                {
                    if (!ErrorLog.CheckDirectory(strLogFilePath))
                        return false;

                    FileStream fsFile = new FileStream(strLogFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    fsFile.Close();
                }
                strPathName = strLogFilePath;
            }

            return WriteMessageLog(strPathName, message);
        }

        /// <summary>
        /// Implements logfile functionality and writes the message to a LOG file.
        /// </summary>
        /// <param name="strPathName">Path where the LOG file resides.</param>
        /// <param name="message">Message that will be logged.</param>
        /// <returns></returns>
        private static bool WriteMessageLog(string strPathName, string message)
        {
            bool bReturn = false;
            string strLogText = string.Empty;

            try
            {
                sw = new StreamWriter(strPathName, true);
                sw.WriteLine("Date          : " + System.DateTime.Now.ToShortDateString());
                sw.WriteLine("Time          : " + System.DateTime.Now.ToLongTimeString());
                sw.WriteLine("Computer   : " + System.Net.Dns.GetHostName());
                sw.WriteLine("MW3          : v." + MW.APPVERSION);
                sw.WriteLine("Message : " + message);
                sw.WriteLine("<<--------------------------------------------------------------------------------------------------->>");
                sw.Flush();
                sw.Close();
                bReturn = true;
            }
            catch (Exception ex)
            {
                bReturn = false;
            }
            return bReturn;

        }

        /// <summary>
        /// This function permits to retrieve the LOG File path.
        /// </summary>
        /// <returns>Path of the Log file.</returns>
        private static string GetLogFilePath()
        {
            try
            {
                string strLogFilePath_exe = MW.LOCALAPPDATADIR + "\\ErrorLog.txt";

                string strBasePath = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.RelativeSearchPath;

                string strLogFilePath = MW.LOCALAPPDATADIR + "\\ErrorLog.txt";

                if (File.Exists(strLogFilePath))
                {
                    return strLogFilePath;
                }

                if (!ErrorLog.CheckDirectory(strLogFilePath))
                    return string.Empty;

                FileStream fsFile = new FileStream(strLogFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                fsFile.Close();

                return strLogFilePath;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// This function will check whether the Directory exists or not. If not will create the directory too!!!
        /// </summary>
        /// <param name="strLogPath">Passes the directory path as a string.</param>
        /// <returns></returns>
        private static bool CheckDirectory(string strLogPath)
        {
            try
            {
                //check  for Directory availiability 
                //if not availiable create the direcory also
                int iLastIndex = strLogPath.Trim().LastIndexOf("\\");
                string strFolderPath = strLogPath.Trim().Substring(0, iLastIndex);
                if (!Directory.Exists(strFolderPath))
                {
                    Directory.CreateDirectory(strFolderPath);
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// This function will provide the path of the application.
        /// </summary>
        /// <returns>Current Working directory.</returns>
        private static string GetApplicationPath()
        {
            try
            {
                string strBasePath = AppDomain.CurrentDomain.BaseDirectory;
                int iPos = strBasePath.LastIndexOf(@"\");

                string strModPath = string.Empty;

                if (0 < iPos)
                {
                    strModPath = strBasePath.Substring(0, iPos);
                }

                int iSecondPos = strModPath.LastIndexOf(@"\");
                string strModPath_1 = string.Empty;

                if (0 < iSecondPos)
                {
                    strModPath_1 = strModPath.Substring(0, iSecondPos);
                }

                string strFullPath = strModPath_1.Replace("bin", "");

                return strFullPath;

            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Member variable of type string to hold a LOG file path.
        /// </summary>
        protected static string strLogFilePath = string.Empty;

        private static StreamWriter sw = null;
    }
}
