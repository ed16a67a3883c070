using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 显示类型
    /// </summary>
    public enum ShowType
    { 
        //【数字 】
        OneNbr, //　　１个数字组成的字符　　剩余资源：１００００
        //【数字(差值) 】
        AddOneNbr, //　１个变化的数字　　等级：　（＋１）
        //【数字　数字(差值)　】
        OneNbrAddOneNbr, //１个数字（＋１个变化数字）　升级兵营　１５０　（＋２）
        //【数字 → 数字】
        OneNbrToOneNbr,//１个数字 转成另一个数字　＄　２００　 →　＠　４００
        //【数值条  (当前值, 最大值)】
        ProcessBarCurMax,//基地血量同样为　当前值／最大值　
        //【数值条(当前值, 旁加下一级数值)】
        ProcessBarCurNext,//基地等级，　等级　　Ｌｖ．６　（７）　下一级有　（＋１００）
        //时间
        Time,//　　保护时间，　artillery　　升级开始时间　转成时间表示法　

        MultiLinesText, //多行文字，目前用来输出军团技能描述
    }


    /// <summary>
    /// Count is last at 5, so it gives the number of the members before it (Crystal through Time),
    /// since None is -1.
    /// </summary>
    public enum ShowResType
    {
        None = -1,
        Crystal,
        Titanium,
        Iron,
        Uranium,
        Time,
        Count,
    }

    /// <summary>
    /// All fields except progress are strings.
    /// </summary>
    public struct RewardValue
    {
        public string exp;
        public string dm;
        public string achip;
        public string desc;
        public float progress;
    }
} // namespace valriren
