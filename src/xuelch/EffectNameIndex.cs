/*
 * Defines integer-backed enums for suits, operations sent to a server, internal run stages and
 * effect indexes.
 */
namespace xuelch
{
    /// <summary>
    /// Null is -1 and the real values start at 1, so 0 maps to no member.
    /// </summary>
    public enum _HuaSe
    {
        Null = -1,
        Feng = 1,
        Tiao = 2,
        Wan = 3,
        Tong = 4,
        Hua = 5
    }

    public enum _PaiOper
    {
        /// <summary>
        /// FAPAI is 36, above the other codes, which otherwise fall between 1 and 30.
        /// </summary>
        FAPAI = 36,

        GUO = 1,
        HUANPAI = 2,
        CHUPAI = 3,
        CHI_L = 4,
        CHI_M = 5,
        CHI_R = 6,
        PENG = 7,
        MGANG = 8, //明杠
        BGANG = 9, //补杠
        AGANG = 10, //暗杠
        PIZIG = 11,
        LAIZIG = 12,
        BUHUA = 13,
        TING = 14,
        JIABEI = 15,
        HU = 16, //自摸、放炮、抢杠、平胡等都用着
        ZHAHU = 17, //放炮者收到
        HAIDILAO = 18, //海底捞
        DINGQUE = 19,
        DAPAI_FIR = 20,
        FAPAI_2 = 21,
        SUANFEN = 22, //结算
        CHAHUAZHU = 23,
        XUANPIAO = 24,
        CTING = 30, //ClientTing
        OPER_CHAN = 25, //出现场的动作
        OPER_ZUOZHUANG = 26,

        OPER_BULZ = 27, //补炫耀赖子
        OPER_LAZHUANG = 28, //拉庄

        OPER_LAZHUANG2 = 29, //拉庄(有人拉周后才有这个操作)
        NULL = 30 //不是操作,也不发送服务器,用于其他zone的操作
    }

    internal enum runStata
    {
        /// <summary>
        /// The later stages take 1 through 6 in declaration order, so reordering them changes their
        /// values.
        /// </summary>
        Locked = 0,
        xuanpiao,
        fapai,
        huanpai,
        daopai,
        oper,
        end
    }

    public enum EffectNameIndex
    {
        /// <summary>
        /// None is 100, outside the 0 to 11 range of the real indexes.
        /// </summary>
        None=100,
        CurrPai = 0,
        Zimo = 1,
        Fangpao = 2,
        Chi = 3,
        Peng = 4,
        Gang = 5,
        Hu = 6,
        Huang = 7,
        HuangPai = 8,
        LaoPai = 9,
        Ting = 10,
        liu = 11
    }
}
