/*
 * Holds one user record as seven settable properties, each backed by a private field, with an
 * empty constructor and one that fills all seven.
 */
using System;

namespace Model
{
    /// <summary>
    /// Marks the class for runtime serialization, which copies every private backing field,
    /// including _Password.
    /// </summary>
    [Serializable]
    public  class TBL_User
    {
        private int _Id;

        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Password;

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        private string _Rights;

        public string Rights
        {
            get { return _Rights; }
            set { _Rights = value; }
        }
        private string _Department;

        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }
        private string _Extension;

        public string Extension
        {
            get { return _Extension; }
            set { _Extension = value; }
        }
        private int _State;

        public int State
        {
            get { return _State; }
            set { _State = value; }
        }


        /// <summary>
        /// Leaves Id and State at 0 and the five strings null until the properties are set.
        /// </summary>
        public TBL_User()
        {

        }

        /// <summary>
        /// Each argument maps one to one onto its backing field, and no value is checked.
        /// </summary>
        public TBL_User(int Id,string Name,string Password,string Rights,string Department,string Extension,int State)
        {
            this._Id = Id;
            this._Name = Name;
            this._Password = Password;
            this._Rights = Rights;
            this._Department = Department;
            this._Extension = Extension;
            this._State = State;
        }

        
    }
}
