using System;

namespace GarneRel.ConfigMgr
{
    /// <summary>
    /// Groups two nested data holders, one for file or folder checks and one for registry checks;
    /// neither holds logic, so any meaning of their values comes from the code that reads them.
    /// </summary>
    public class AppDetection
    {
        public class FileOrFolder
        {
            /// <summary>
            /// The explicit values 0 and 1 matter because an unset DetectionType defaults to 0,
            /// which means File.
            /// </summary>
            public enum eDetectionType
            {
                File = 0,
                Folder = 1
            }

            /// <summary>
            /// Starts as String.Empty, so RequiredFile and RequiredFolder read as empty rather than
            /// null until set; the setters still accept null.
            /// </summary>
            private string _RequiredFile = String.Empty;
            public string RequiredFile
            {
                get { return _RequiredFile; }
                set { _RequiredFile = value; }
            }

            private string _RequiredFolder = String.Empty;
            public string RequiredFolder
            {
                get { return _RequiredFolder; }
                set { _RequiredFolder = value; }
            }

            private eDetectionType _DetectionType;
            public eDetectionType DetectionType
            {
                get { return _DetectionType; }
                set { _DetectionType = value; }
            }
        }

        public class Registry
        {
            /// <summary>
            /// An unset ValueType defaults to 0, which means String.
            /// </summary>
            public enum eValueType
            {
                String = 0,
                Integer = 1,
                Version = 2
            }

            /// <summary>
            /// Unlike the file and folder paths, Hive, Key, Value and MustEqualValue start as null,
            /// so readers must handle null as well as empty.
            /// </summary>
            private string _Hive;
            public string Hive
            {
                get { return _Hive; }
                set { _Hive = value; }
            }
            private string _Key;
            public string Key
            {
                get { return _Key; }
                set { _Key = value; }
            }
            private string _Value;
            public string Value
            {
                get { return _Value; }
                set { _Value = value; }
            }

            private eValueType _ValueType;
            public eValueType ValueType
            {
                get { return _ValueType; }
                set { _ValueType = value; }
            }
            /// <summary>
            /// UseDefaultValue and Isx64 are both false until set.
            /// </summary>
            private bool _UseDefaultValue;
            public bool UseDefaultValue
            {
                get { return _UseDefaultValue; }
                set { _UseDefaultValue = value; }
            }

            private string _MustEqualValue;
            public string MustEqualValue
            {
                get { return _MustEqualValue; }
                set { _MustEqualValue = value; }
            }

            private bool _Isx64;
            public bool Isx64
            {
                get { return _Isx64; }
                set { _Isx64 = value; }
            }
        }
    }
}
