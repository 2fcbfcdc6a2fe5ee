namespace xuelch
{
    /// <summary>
    /// 听牌后可自动进行的操作(DeskData.TingPaiOper 的位)
    /// </summary>
    public enum _TPaiOper
    {
        NONE = 0,
        TING = 1,
        HU = 2,
        GANG = 4
    }

    /// <summary>
    /// 操作按钮(按钮名 "0".."5")
    /// </summary>
    public static class _MjBtnClick
    {
        public const sbyte NONE = 0;
        public const sbyte PENG = 1;
        public const sbyte GANG = 2;
        public const sbyte HU = 3;
        public const sbyte CTING = 4;
        public const sbyte GUO = 5;
        public const sbyte COUNT = GUO;    //最大的按钮值
    }
}
