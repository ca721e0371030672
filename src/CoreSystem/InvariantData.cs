using MiniJSON;

namespace CoreSystem
{
    /// <summary>
    /// Base type for static table rows. Name is also the key the rows are stored under in
    /// PrirorioDic.invariant.
    /// </summary>
    public class InvariantData
    {

        #region 字段

        /// <summary>
        /// 名字程序员使用
        /// </summary>
        private string name;
        #endregion

        #region 属性
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion
    }

}
