/*
 * Holds four on/off flags for the stick and raises a matching event each time one changes. Setting
 * a flag to its current value does nothing, and the first real change also sets flagsValid. The
 * constructor assigns false to fields that already hold false, so no events fire and flagsValid
 * stays false until a later change.
 */
using System;

namespace WelriVik
{
    public class OptiStickStatus
    {
        /// <summary>
        /// Becomes true on the first change of any flag; this class never clears it.
        /// </summary>
        public bool flagsValid;

        public event EventHandler Update_Locked;
        public event EventHandler Update_NetworkMode;
        public event EventHandler Update_BootloaderMode;
        public event EventHandler Update_EmbeddedMode;

        public OptiStickStatus()
        {
            flagsValid = false;
            Locked = false;
            NetworkMode = false;
            BootloaderMode = false;
            EmbeddedMode = false;
        }

        private bool _Locked;
        public bool Locked
        {
            get { return _Locked; }
            set
            {
                if (value != _Locked)
                {
                    _Locked = value;
                    flagsValid = true;
                    // Locked is the only setter that goes through its virtual On method. The other
                    // three invoke their events directly, so overriding their On methods does not
                    // change what the setters raise.
                    this.OnUpdate_Locked(value, new EventArgs());
                }
            }
        }
        protected virtual void OnUpdate_Locked(Boolean Locked, EventArgs eventarg)
        {
            // The event's sender is the boxed new flag value, not this object.
            Update_Locked?.Invoke(Locked, eventarg);
        }


        private bool _NetworkMode;
        public bool NetworkMode
        {
            get { return _NetworkMode; }
            set
            {
                if (value != _NetworkMode)
                {
                    _NetworkMode = value;
                    flagsValid = true;
                    Update_NetworkMode?.Invoke(value, new EventArgs());
                }
            }
        }
        protected virtual void OnUpdate_NetworkMode(Boolean NetworkMode, EventArgs eventarg)
        {
            Update_NetworkMode?.Invoke(NetworkMode, eventarg);
        }


        private bool _BootloaderMode;
        public bool BootloaderMode
        {
            get { return _BootloaderMode; }
            set
            {
                if (value != _BootloaderMode)
                {
                    _BootloaderMode = value;
                    flagsValid = true;
                    Update_BootloaderMode?.Invoke(value, new EventArgs());
                }
            }
        }
        protected virtual void OnUpdate_BootloaderMode(Boolean BootloaderMode, EventArgs eventarg)
        {
            Update_BootloaderMode?.Invoke(BootloaderMode, eventarg);
        }

        protected virtual void OnUpdate_EmbeddedMode(Boolean EmbeddedMode, EventArgs eventarg)
        {
            Update_EmbeddedMode?.Invoke(EmbeddedMode, eventarg);
        }

        private bool _EmbeddedMode;
        public bool EmbeddedMode
        {
            get { return _EmbeddedMode; }
            set
            {
                if (value != _EmbeddedMode)
                {
                    _EmbeddedMode = value;
                    flagsValid = true;
                    Update_EmbeddedMode?.Invoke(value, new EventArgs());
                }
            }
        }

    }

}
