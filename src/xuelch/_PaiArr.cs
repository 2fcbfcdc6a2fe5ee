using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace xuelch
{
    /// <summary>
    /// 牌列的基类(手牌,出牌,吃碰杠,花牌,牌墙,换牌)
    /// </summary>
    public class _PaiArr
    {
        public const int UpLimit = 4;                                   //玩家数
        public static Vector3 xoffset = new Vector3(0.3f, 0f, 0f);      //一张牌
        public static Vector3 yoffset = new Vector3(0f, -0.22f, 0f);    //一层(-yoffset 向上)
        public static Vector3 zoffset = new Vector3(0f, 0f, -0.4f);     //一行

        public static Majiang CurrDachuPai = null;      //当前打出的牌
        public static Vector3 PosDachuFrom;             //出牌的起点
        public static List<sbyte> LaiziArr = new List<sbyte>();
        public static List<sbyte> GangArr = new List<sbyte>();

        private static List<Majiang> colorArr = new List<Majiang>();   //变色的牌
        private static List<Majiang> lockArr = new List<Majiang>();    //锁定的牌

        protected Transform[] keyPoint;

        protected void InitKeyPoint(string[] paths, Vector3[] localPos)
        {
            keyPoint = new Transform[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                keyPoint[i] = GameRunObj.Self.Tranself.Find(paths[i]);
                keyPoint[i].localPosition = localPos[i];
            }
        }

        protected void InitKeyPoint(GameObject[] objs, Vector3[] localPos)
        {
            keyPoint = new Transform[objs.Length];
            for (int i = 0; i < objs.Length; i++)
            {
                keyPoint[i] = objs[i].transform;
                keyPoint[i].localPosition = localPos[i];
            }
        }

        public static void ChangeColor(Majiang mj, MjColor col)
        {
            mj.SetColor(col);
            List<Majiang> arr = col == MjColor.unclick ? lockArr : colorArr;
            if (!arr.Contains(mj))
            {
                arr.Add(mj);
            }
        }

        //恢复变色的牌,锁定的牌保持锁定
        public static void ReColor()
        {
            foreach (Majiang mj in colorArr)
            {
                if (lockArr.Contains(mj))
                {
                    mj.SetColor(MjColor.unclick);
                }
                else
                {
                    mj.ReColor();
                }
            }
            colorArr.Clear();
        }

        public static void UnLockColor()
        {
            foreach (Majiang mj in lockArr)
            {
                mj.ReColor();
            }
            lockArr.Clear();
        }

        protected static void _UnloadGame()
        {
            CurrDachuPai = null;
            colorArr.Clear();
            lockArr.Clear();
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        protected void PlaySound(string name, float delay)
        {
            GameIEn.Self.StartCoroutine(playSound(name, delay));
        }

        private IEnumerator playSound(string name, float delay)
        {
            yield return new WaitForSeconds(delay);
            SoundHelper.Self.PlaySound(name, 3, 1f, 1.5f);
        }
    }
}
