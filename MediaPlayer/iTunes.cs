using System;
using System.Windows.Forms;


namespace MediaPlayer
{
    /// <summary>
    /// Wraps iTunes COM automation; every public method sends one command and never throws to its
    /// caller.
    /// </summary>
    public class iTunes
    {
        iTunesLib.iTunesApp itunes;
        //metod för att stoppa musik.
        public void Stop()
        {
            try
            {
                // A new iTunesApp is created on every call and replaces the field, so no method
                // relies on an earlier call having succeeded.
                itunes = new iTunesLib.iTunesApp();
                itunes.Stop();
            }
            catch (Exception ex)
            {
                // Any failure, including COM activation, is shown to the user and swallowed, so
                // the caller cannot tell whether the command ran.
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att spela musik.
        public void Play()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                itunes.Play();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att spela upp musik i iTunes.
        public void Resume()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                itunes.Resume();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att spela upp förra låten iTunes.
        public void PreviousTrack()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                itunes.PreviousTrack();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att spela upp nästa låt i iTunes.
        public void NextTrack()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                itunes.NextTrack();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att stänga av volymen i iTunes.
        public void Mute()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                // Sets the state outright instead of toggling, so calling Mute twice still leaves
                // iTunes muted.
                itunes.Mute = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att slå på volymen i iTunes.
        public void UnMute()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                itunes.Mute = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att spela och pausa i iTunes.
        public void PlayPause()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                // Toggles, so the outcome depends on the current player state, unlike Play or
                // Stop.
                itunes.PlayPause();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        //metod för att öka volymen i itunes.
        public void VolumeUp(int increment)
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                // Reads then writes the volume: at 40 with increment 5 it becomes 45; a negative
                // increment lowers it.
                itunes.SoundVolume += increment;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        //metod för att minska volymen i itunes.
        public void VolumeDown(int decrement )
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                // At 40 with decrement 5 it becomes 35; a negative decrement raises it.
                itunes.SoundVolume -= decrement;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        //metod för att spola bakåt i iTunes.
        public void Rewind()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                itunes.Rewind();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        //metod för att spola framåt i iTunes.
        public void FastForward()
        {
            try
            {
                itunes = new iTunesLib.iTunesApp();
                itunes.FastForward();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
    }
}
