namespace xuelch
{
    /// <summary>
    /// 玩家的语音(按性别): Sound/man_xxx, Sound/woman_xxx
    /// </summary>
    public class _SoundHelper
    {
        private static _SoundHelper self = null;
        public static _SoundHelper Self
        {
            get
            {
                if (self == null)
                {
                    self = new _SoundHelper();
                }
                return self;
            }
        }

        public void PlayOper(sbyte site, _PaiOper oper, sbyte pai)
        {
            Replay_PlayOper(DeskHelper.Self.PlayerArr[site].tsex, oper, pai);
        }

        public void Replay_PlayOper(string tsex, _PaiOper oper, sbyte pai)
        {
            string name = null;
            switch (oper)
            {
                case _PaiOper.CHUPAI:
                    name = pai.ToString();  //报牌名
                    break;
                case _PaiOper.PENG:
                    name = "peng";
                    break;
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                    name = "gang";
                    break;
                case _PaiOper.HU:
                    name = _PaiArr.CurrDachuPai == null ? "zimo" : "hu";
                    break;
            }
            if (name != null)
            {
                play(tsex, name);
            }
        }

        //快捷语
        public void PlayVocie(sbyte site, sbyte effid)
        {
            play(DeskHelper.Self.PlayerArr[site].tsex, "voice_" + effid);
        }

        private void play(string tsex, string name)
        {
            SoundHelper.Self.PlaySound((tsex == "2" ? "woman_" : "man_") + name, 2, 1f, 1.5f);
        }
    }

    /// <summary>
    /// SoundHelper.PlaySound 的声音类型(1 背景, 2 玩家, 3 效果)
    /// </summary>
    public enum SoundType
    {
        Effect = 3
    }

    //PlaySound(name, SoundType, master:, delta:) 的写法转给 SoundHelper.PlaySound(name, type, soundval, time)
    public static class SoundTypeExtension
    {
        public static void PlaySound(this SoundHelper helper, string name, SoundType type, float master, float delta)
        {
            helper.PlaySound(name, (int)type, master, delta);
        }
    }
}
