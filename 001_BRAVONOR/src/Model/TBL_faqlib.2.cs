/*
 * Serializable data holder with four properties: class id, sequence, title and content, each a
 * plain get/set over a private field.
 */
using System;

namespace Model
{
    /// <summary>
    /// 实体类TBL_faqlib。
    /// 属性集合
    /// </summary>
    [Serializable]
    public class TBL_faqlib
    {
        /// <summary>
        /// Leaves ClassID and Sequence at 0 and Title and content null.
        /// </summary>
        public TBL_faqlib()
        { }
        #region Model
        private int _ClassID;
        private int _Sequence;
        private string _Title;
        private string _content;
        public int ClassID
        {
            set { _ClassID = value; }
            get { return _ClassID; }
        }
        public int Sequence
        {
            set { _Sequence = value; }
            get { return _Sequence; }
        }
        public string Title
        {
            set { _Title = value; }
            get { return _Title; }
        }
        public string content
        {
            set { _content = value; }
            get { return _content; }
        }
        #endregion Model
        #region Model
        /// <summary>
        /// Sets the backing fields directly, in parameter order, with the same result as setting
        /// each property.
        /// </summary>
        public TBL_faqlib(int ClassID, int Sequence, string Title, string content)
        {
            _ClassID = ClassID;
            _Sequence = Sequence;
            _Title = Title;
            _content = content;

        }
        #endregion Model
    }
}
