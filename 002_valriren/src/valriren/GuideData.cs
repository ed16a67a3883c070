/*
 * Describes guide steps. Each step points to the next one and carries a dialog and lists of step
 * IDs. All steps are read once from config into a static dictionary.
 */
using System.Collections.Generic;

namespace valriren
{
    // GUIDE
    public class GuideData
    {
        /// <summary>
        /// 引导ID
        /// </summary>
        public GuideIDEnum id;

        /// <summary>
        /// 下一个引导步骤
        /// </summary>
        public GuideIDEnum next;

        /// <summary>
        /// 引导弹窗
        /// </summary>
        public GuideDialog dialog;

        /// <summary>
        /// 存盘列表
        /// </summary>
        public GuideIDEnum[] save;

        /// <summary>
        /// 取消后保存列表
        /// </summary>
        public GuideIDEnum[] saveOnCancel;

        private static Dictionary<string, GuideData> mData;
        private static readonly string _CONFIG_PATH = "Config/GuideConfig";

        public override string ToString()
        {
            return id + "";
        }
        public static Dictionary<string, GuideData> GetAll(bool bReload = false)
        {
            if (mData == null || bReload)
            {
                mData = UtilConfig.ReadAll<GuideData>(_CONFIG_PATH);
            }
            return mData;
        }
        /// <summary>
        /// The key is the enum value's name followed by '#', because StringBuilder appends the
        /// enum's ToString. An undefined numeric value appends its number instead, and a missing
        /// step gives null.
        /// </summary>
        public static GuideData Get(GuideIDEnum _id)
        {
            GetAll();
            return UtilConfig.Read(mData, _id);
        }
    }
}
