using System;
using Microsoft.Win32;

namespace BetterSMS
{
    /// <summary>
    /// Represents a key in the registry
    /// </summary>
    public class MyRegistryKey
    {
        /// <summary>
        /// Sets the internal value
        /// </summary>
        public object Value
        {
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// This function is required so that we can correctly handle saving booleans using RegValueKind
        /// We can cast the property regValue using one of our explicit casts below, but RegistryValueKind doesn't work on that if we do that. This gets around this. Plus it allows us to handle if it is a boolean (which we want to save as a DWORD, but is a boolean
        /// </summary>
        private object RegValue
        {
            get 
            {
                // value must not be null, because GetType on null throws. A bool is handed to the
                // registry as int 1 or 0 so that it matches the DWord kind chosen below.
                if (value.GetType() == typeof(bool))
                {
                    if ((bool)value == true)
                        return 1;
                    else
                        return 0;
                }
                return value;
            }
            set
            {
                // This tests the type of the value already held, not the incoming one. That is
                // what lets the int read back from a DWord turn into a bool again for a key
                // created with a bool default.
                if (this.value.GetType() == typeof(bool))
                {
                    if((int)value == 0)
                        value = false;
                    else
                        value = true;
                }
                this.value = value;
            }
        }

        /// <summary>
        /// Must be set before saving or loading any key whose extraKey is empty, since Key returns
        /// it as the sub-key path.
        /// </summary>
        public static string appSoftwareKEY;

        public MyRegistryKey(string name, object value, bool localMachine)
        {
            this.name = name;
            this.value = value;
            this.localMachine = localMachine;
            extraKey = "";
        }

        public MyRegistryKey(string name, object value, bool localMachine, string extraKey)
        {
            this.name = name;
            this.value = value;
            this.localMachine = localMachine;
            this.extraKey = extraKey;
        }


        //Keep this. It just made it easier to call the functions (And easier to remember how to call them)
        public static implicit operator int(MyRegistryKey rh)
        {
            // These casts unbox the stored object. They throw InvalidCastException if the held
            // type differs, so a key made with an int default can't be read as bool.
            return (int)rh.value;
        }

        //Keep this
        public static implicit operator string(MyRegistryKey rh)
        {
            return (string)rh.value;
        }

        //Keep this
        public static implicit operator bool(MyRegistryKey rh)
        {
            return (bool)rh.value;
        }

        public static implicit operator byte[](MyRegistryKey rh)
        {
            return (byte[])rh.value;
        }



        /// <summary>
        /// The sub-key of the registry to use: the extra key if one is set,
        /// otherwise the key for the application
        /// </summary>
        public string Key
        {
            get
            {
                // An empty extraKey means the application's own key is used.
                if (extraKey == "")
                    return appSoftwareKEY;
                return extraKey;
            }
        }

        /// <summary>
        /// The registry requires the type of the object to be stored with it
        /// This function is less code than putting a switch everytime you save or load a value
        /// Also note that bool is actually stored as an int  
        /// </summary>
        private RegistryValueKind RegValueKind
        {
            get
            {
                Type t = value.GetType();
                // The kind follows the type of the value currently held. bool is grouped with the
                // integers because RegValue turns it into 1 or 0. Strings are written as String,
                // and anything else, such as byte[], is written as Binary.
                if (t == typeof(bool) ||
                    t == typeof(int) ||
                    t == typeof(uint) ||
                    t == typeof(short) ||
                    t == typeof(ushort) ||
                    t == typeof(byte) ||
                    t == typeof(int))
                {
                    return RegistryValueKind.DWord;
                }
                else if (t == typeof(string))
                {
                    return RegistryValueKind.String;
                }
                else
                {
                    return RegistryValueKind.Binary;
                }
            }
        }

        /// <summary>
        /// Saves buffered contents of the key to the HKLM local machine registry
        /// </summary>
        /// <returns></returns>
        private bool SaveLocalMachine()
        {
            RegistryKey regKey = null;
            try
            {
                // The key is opened writable and created if it is missing. Any exception,
                // including a failed create, is swallowed and reported only as false.
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Key, true);
                if (regKey == null)
                {
                    regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Key);
                    if (regKey == null)
                        throw new Exception();
                }
                regKey.SetValue(name, RegValue, RegValueKind);
                regKey.Close();
                return true;
            }
            catch
            {
                if (regKey != null)
                    regKey.Close();
            }
            return false;
        }

        /// <summary>
        /// Saves buffered contents of the key to the HKCU sub-key of the registry
        /// </summary>
        /// <returns></returns>
        private bool SaveCurrentUser()
        {
            RegistryKey regKey = null;
            try
            {
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Key, true);
                if (regKey == null)
                {
                    regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Key);
                    if (regKey == null)
                        throw new Exception();
                }
                regKey.SetValue(name, RegValue, RegValueKind);
                regKey.Close();
                return true;
            }
            catch
            {
                if (regKey != null)
                    regKey.Close();
            }
            return false;
        }

        /// <summary>
        /// Saves to memory if the key for this name has different values
        /// </summary>
        /// <returns></returns>
        public bool SaveIfDiff(object obj)
        {
            // object.Equals compares boxed values by value, so saving the same int or string again
            // does nothing. A false return can therefore mean "unchanged" as well as "failed".
            if (!object.Equals(obj, value))
            {
                Value = obj;
                return Save();
            }
            return false;
        }

        /// <summary>
        /// Saves the registry key. Use this if you don't know if it is a local machine key
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            if (localMachine)
                return SaveLocalMachine();
            else
                return SaveCurrentUser();
        }

        /// <summary>
        /// Load from the passed key
        /// </summary>
        /// <param name="regKey"></param>
        public void LoadFromKey(RegistryKey regKey)
        {
            try
            {
                // The current value is passed as the default, so a missing name leaves it
                // unchanged. Unlike Load, no kind check is made here, and any conversion error is
                // ignored.
                RegValue = regKey.GetValue(name, RegValue);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Loads value of this key from memory using the HKCU key
        /// </summary>
        /// <returns></returns>
        private bool LoadCurrentUser()
        {
            RegistryKey regKey = null; 
            try
            {
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Key);
                if (regKey == null)
                    throw new Exception();
                // GetValueKind throws when the name is absent, and the catch then returns false.
                // When the stored kind differs from the kind of the current value, the value is
                // kept and true is still returned.
                RegistryValueKind valueKind = regKey.GetValueKind(name);
                if (valueKind == RegValueKind)
                {
                    RegValue = regKey.GetValue(name, RegValue);
                }
                regKey.Close();
                return true;
            }
            catch
            {
                if (regKey != null)
                    regKey.Close();
                return false;
            }
        }

        /// <summary>
        /// Loads a value of this key from memory using the HKLM key
        /// </summary>
        /// <returns></returns>
        private bool LoadLocalMachine()
        {
            RegistryKey regKey = null;
            try
            {
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Key);
                if (regKey == null)
                    throw new Exception();
                RegistryValueKind valueKind = regKey.GetValueKind(name);
                if (valueKind == RegValueKind)
                {
                    RegValue = regKey.GetValue(name, RegValue);
                }
                regKey.Close();
                return true;
            }
            catch
            {
                if (regKey != null)
                    regKey.Close();
                return false;
            }
        }

        /// <summary>
        /// Loads the value from memory (set locaMachine == true for the local machine key)
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            if (localMachine)
                return LoadLocalMachine();
            else
                return LoadCurrentUser();
        }


        public string name;
        private object value;
        public bool localMachine;

        /// <summary>
        /// Extra key used in place of the application's key for the registry key value
        /// </summary>
        public string extraKey;
    }
}
