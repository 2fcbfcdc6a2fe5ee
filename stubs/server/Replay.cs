// Part of the stand-in for the game's servers: the record of each hand as the replay blob the client's
// xuelch.ReplayMessge reads (kept in Replays for HTTP 10001/8), and the reconnect snapshot of the running
// hand (4_60/4_61 as xuelch.GameMsg.DealMsg_4_60/4_61 read it).
using System;
using System.Collections.Generic;
using xuelch;

public static class Replays
{
    static readonly Dictionary<(int, int), (int currju, byte[] blob)> store = new Dictionary<(int, int), (int, byte[])>();

    public static void Put(int bfid, int zjid, int currju, byte[] blob)
    {
        lock (store)
        {
            store[(bfid, zjid)] = (currju, blob);
        }
    }

    // null when no such hand was recorded
    public static byte[] Get(int bfid, int zjid, out int currju)
    {
        lock (store)
        {
            (int currju, byte[] blob) hand;
            bool found = store.TryGetValue((bfid, zjid), out hand);
            currju = hand.currju;
            return found ? hand.blob : null;
        }
    }
}

public partial class Room
{
    static void WriteOp(MessageDate m, HandOp op)
    {
        m.WriteDate(op.Val);
        m.WriteDate(op.Index);
        m.WriteDate((sbyte)op.Oper);
        m.WriteDate(op.Site);
        m.WriteDate(op.Hold);
    }

    // the ended hand: time, dice, dealer, scores, piao, the swap, every step (the 53 dealt tiles first), the scores of each hu
    byte[] ReplayBlob()
    {
        MessageDate m = Conn.NewMessage(1, 1);
        m.WriteDate(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        m.WriteDate((short)0);
        m.WriteDate((sbyte)(firstHu >= 0 ? 1 : 2));    // end: 1 played out, 2 nobody won (荒)
        m.WriteDate((sbyte)MaxJu);
        foreach (sbyte d in dice)
        {
            m.WriteDate(d);
        }
        m.WriteDate(dealer);
        for (int i = 0; i < 4; i++)
        {
            m.WriteDate(beginScores[i]);
        }
        for (int i = 0; i < 4; i++)
        {
            m.WriteDate(Seats[i].Score);
        }
        foreach (sbyte p in piao)
        {
            m.WriteDate(p);
        }
        foreach (sbyte[][] swap in new[] { swapOut, swapIn })
        {
            foreach (sbyte[] three in swap)
            {
                foreach (sbyte t in three)
                {
                    m.WriteDate(t);
                }
            }
        }
        m.WriteDate(swapOrient);
        m.WriteDate((short)ops.Count);
        foreach (HandOp op in ops)
        {
            WriteOp(m, op);
        }
        m.WriteDate((short)0);      // wall left
        m.WriteDate((sbyte)suanfenChange.Count);
        for (int k = 0; k < suanfenChange.Count; k++)
        {
            for (sbyte i = 0; i < 4; i++)
            {
                m.WriteDate(i);
                m.WriteDate(suanfenChange[k][i]);
                m.WriteDate(suanfenKind[k][i]);
            }
        }
        byte[] blob = new byte[m.MessageSize];
        m.ReadDate(ref blob);
        return blob;
    }

    // reconnect: the running hand for this seat (or watcher); all in 4_60, and a 4_61 with no more steps
    public void SendSnapshot(Player p)
    {
        if (!HandRunning)
        {
            return;
        }
        sbyte site = p.Site;
        sbyte deskState = 38;   // playing (11..54: running; 33 start, 35 piao, 37 deal and swap)
        sbyte currOpt = 0;      // what the client owes: GameSDK.G_Reconnect
        bool seated = site >= 0;
        switch (phase)
        {
            case HandPhase.Start:
                deskState = 33;
                currOpt = (sbyte)(seated && !acked[site] ? 13 : 0);
                break;
            case HandPhase.Piao:
                deskState = 35;
                currOpt = (sbyte)(seated && piao[site] < 0 ? 15 : 0);
                break;
            case HandPhase.Deal:
                deskState = 37;
                currOpt = (sbyte)(seated && !acked[site] ? 10 : 0);
                break;
            case HandPhase.Swap:
                deskState = 37;
                currOpt = (sbyte)(seated && swapOut[site] == null ? 16 : 0);
                break;
            case HandPhase.SwapEnd:
                deskState = 37;
                currOpt = (sbyte)(seated && !acked[site] ? 17 : 0);
                break;
            case HandPhase.Turn:
                currOpt = (sbyte)(turn == site ? 1 : 0);
                break;
            case HandPhase.Claim:
                currOpt = (sbyte)(seated && answers[site] == 0 ? 2 : 0);
                break;
        }

        MessageDate m = Conn.NewMessage(4, 60);
        m.WriteDate((sbyte)1);
        m.WriteDate(site);
        m.WriteDate((sbyte)4);
        for (int i = 0; i < 4; i++)
        {
            m.WriteDate(Seats[i].Score);
        }
        m.WriteDate(Dijin);
        m.WriteDate(dealer);
        m.WriteDate((sbyte)CurrJu);
        m.WriteDate(deskState);
        m.WriteDate((short)(wall.Length - wallPos));
        for (int i = wallPos; i < wall.Length; i++)
        {
            m.WriteDate((sbyte)0);
            m.WriteDate((short)i);
        }
        m.WriteDate(phase == HandPhase.Turn && turn == site ? drawn : (sbyte)0);
        for (sbyte s = 0; s < 4; s++)
        {
            m.WriteDate((sbyte)TileCount(hands[s]));
            for (sbyte v = 1; v < 46; v++)
            {
                for (int k = 0; k < hands[s][v]; k++)
                {
                    m.WriteDate(s == site ? v : (sbyte)0);
                }
            }
        }
        foreach (sbyte d in dice)
        {
            m.WriteDate(d);
        }
        foreach (sbyte v in piao)
        {
            m.WriteDate(v);
        }
        for (int k = 0; k < 3; k++)
        {
            m.WriteDate(seated && swapOut[site] != null ? swapOut[site][k] : (sbyte)0);
        }
        m.WriteDate((byte)0);   // no tiles barred from peng
        m.WriteDate(currOpt);
        m.WriteDate((sbyte)0);  // isneedopt
        List<HandOp> steps = ops.FindAll(op => op.Oper != _PaiOper.FAPAI && op.Oper != _PaiOper.SUANFEN);
        m.WriteDate((short)steps.Count);
        m.WriteDate((short)0);
        foreach (HandOp op in steps)
        {
            WriteOp(m, op);
        }
        Send(p, m);

        MessageDate more = Conn.NewMessage(4, 61);
        more.WriteDate((short)0);
        Send(p, more);
    }
}
