// Part of the stand-in for the game's servers: the hand engine of a room (the other part of Room) —
// base stake, piao, the deal from a shuffled wall, the swap of three, turns with bots and humans, hu and plain scores,
// the wall-end check (查花猪/查大叫), the hand's end — as the cmd 4 messages the client reads (xuelch.GameMsg.DealMsg_4_x).
// Everything runs under Hall.Sync: the hall's calls already hold it, the bots' timers take it.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using xuelch;

public partial class Room
{
    public static int BotDelayMs = 700;     // how long a bot thinks before it acts
    public static Action<sbyte[], sbyte[]> StackNextHand;   // tests: arranges the shuffled wall and the dice of the next hand
    static int lastZjid;

    enum HandPhase { Start, Piao, Deal, Swap, SwapEnd, Turn, Claim }

    // a step of the hand as the replay and the reconnect snapshot read it (Reconnect_oper)
    struct HandOp
    {
        public sbyte Val;
        public byte Index;
        public _PaiOper Oper;
        public sbyte Site;
        public sbyte Hold;
    }

    public bool HandRunning;
    HandPhase phase;
    int handGen;                    // a new hand (or its end) makes pending bot actions stale
    sbyte dealer = -1;
    sbyte[] dice = new sbyte[4];
    sbyte[] wall = new sbyte[108];
    int wallPos;                    // next tile to draw
    sbyte[][] hands;                // tile counts per seat, sbyte[46]
    List<HandOp>[] melds;           // per seat: PENG, MGANG, BGANG, AGANG
    bool[] hasHu;
    sbyte firstHu;
    bool[] acked;                   // per seat, for the 4_13 / 4_10 / 4_17 acks
    sbyte[] piao;                   // -1: not chosen yet
    sbyte[][] swapOut;              // the three each seat gives (null: not chosen yet)
    sbyte[][] swapIn;
    sbyte swapOrient;               // 1: to the next seat, 2: across, 3: to the previous seat
    sbyte turn;                     // the seat that must discard
    sbyte drawn;                    // what it drew (0 after a peng or on the dealer's first turn)
    sbyte discard;
    sbyte discardSite;
    _PaiOper[] answers;             // Claim: each human's answer (0 = still waited for, GUO = none)
    int[] beginScores;
    int[] handScores;
    List<HandOp> ops = new List<HandOp>();
    List<int[]> suanfenChange = new List<int[]>();
    List<int[]> suanfenKind = new List<int[]>();

    static readonly string[] huNames = { string.Empty, "屁胡", "碰碰胡", "清一色", "清碰" };

    #region the hall's calls
    // the client sat down and bots filled the other seats: the first hand
    public void OnSeatsFull()
    {
        if (!HandRunning && CurrJu == 0)
        {
            StartHand();
        }
    }

    // 3_37: the next hand starts when every seat is ready (bots always are)
    public void OnClientReady(Player p)
    {
        p.Ready = true;
        if (HandRunning || Closed || CurrJu >= MaxJu)
        {
            return;
        }
        foreach (Player s in Seats)
        {
            if (s == null || !(s.IsBot || s.Ready))
            {
                return;
            }
        }
        StartHand();
    }

    // cmd 4 from a client
    public void OnGameMessage(Player p, MessageDate m)
    {
        if (m.MessageSCmd == 110)
        {
            MessageDate chat = Conn.NewMessage(4, 110);
            chat.WriteStringLen(m.ReadUTf8String(m.ReadInt16()));
            Broadcast(chat);
            return;
        }
        if (!HandRunning || p.Site < 0)
        {
            return;
        }
        sbyte site = p.Site;
        m.ReadSByte();  // the seat the client thinks it has
        switch (m.MessageSCmd)
        {
            case 13:
                Ack(site, HandPhase.Start, AfterStart);
                break;
            case 15:
                SetPiao(site, m.ReadSByte());
                break;
            case 10:
                Ack(site, HandPhase.Deal, BeginSwap);
                break;
            case 16:
                SetSwap(site, new sbyte[] { m.ReadSByte(), m.ReadSByte(), m.ReadSByte() });
                break;
            case 17:
                Ack(site, HandPhase.SwapEnd, BeginPlay);
                break;
            case 21:
                ClientOper(site, (_PaiOper)m.ReadSByte(), m.ReadSByte());
                break;
            case 22:
                sbyte pai = m.ReadSByte();
                bool can = TileCount(hands[site]) % 3 == 2 ? CanHu(site, 0) : CanHu(site, pai);
                MessageDate reply = Conn.NewMessage(4, 22);
                reply.WriteDate(site);
                reply.WriteDate((sbyte)(can ? 1 : 0));
                Send(p, reply);
                break;
        }
    }
    #endregion

    #region start, piao, deal, swap
    void StartHand()
    {
        HandRunning = true;
        handGen++;
        CurrJu++;
        if (dealer < 0)
        {
            dealer = 0;
            foreach (Player p in Seats)
            {
                if (p.Uid == HostUid)
                {
                    dealer = p.Site;
                }
            }
        }
        hands = new sbyte[4][];
        melds = new List<HandOp>[4];
        for (int i = 0; i < 4; i++)
        {
            hands[i] = new sbyte[46];
            melds[i] = new List<HandOp>();
            dice[i] = (sbyte)Random.Shared.Next(1, 7);
        }
        int n = 0;
        for (int suitStart = 9; suitStart <= 31; suitStart += 11)
        {
            for (int v = suitStart; v < suitStart + 9; v++)
            {
                for (int k = 0; k < 4; k++)
                {
                    wall[n++] = (sbyte)v;
                }
            }
        }
        Random.Shared.Shuffle(wall);
        if (StackNextHand != null)
        {
            StackNextHand(wall, dice);
            StackNextHand = null;
        }
        wallPos = 0;
        hasHu = new bool[4];
        firstHu = -1;
        piao = new sbyte[] { -1, -1, -1, -1 };
        swapOut = new sbyte[4][];
        swapIn = new sbyte[4][];
        drawn = 0;
        ops.Clear();
        suanfenChange.Clear();
        suanfenKind.Clear();
        beginScores = new int[4];
        handScores = new int[4];
        for (int i = 0; i < 4; i++)
        {
            beginScores[i] = Seats[i].Score;
            if (!Seats[i].IsBot)
            {
                Seats[i].Ready = false;
            }
        }

        WaitAcks(HandPhase.Start);
        MessageDate m = Conn.NewMessage(4, 13);
        m.WriteDate(Dijin);
        for (int i = 0; i < 4; i++)
        {
            m.WriteDate(Seats[i].Score);
        }
        m.WriteDate((short)CurrJu);
        m.WriteDate(dealer);
        Broadcast(m);
    }

    // every human seat owes an ack for this phase
    void WaitAcks(HandPhase next)
    {
        phase = next;
        acked = new bool[4];
        for (int i = 0; i < 4; i++)
        {
            acked[i] = Seats[i].IsBot;
        }
    }

    void Ack(sbyte site, HandPhase waited, Action then)
    {
        if (phase != waited || acked[site])
        {
            return;
        }
        acked[site] = true;
        if (Array.TrueForAll(acked, a => a))
        {
            then();
        }
    }

    void AfterStart()
    {
        if (Rule2 == 0)
        {
            piao = new sbyte[4];
            Deal();
            return;
        }
        phase = HandPhase.Piao;
        MessageDate m = Conn.NewMessage(4, 14);
        m.WriteDate((sbyte)0);
        Broadcast(m);
        foreach (Player p in Seats)
        {
            sbyte site = p.Site;
            if (p.IsBot)
            {
                Later(() => SetPiao(site, 0));
            }
        }
    }

    void SetPiao(sbyte site, sbyte val)
    {
        if (phase != HandPhase.Piao || piao[site] >= 0)
        {
            return;
        }
        piao[site] = val;
        MessageDate m = Conn.NewMessage(4, 18);
        m.WriteDate(site);
        m.WriteDate(val);
        Broadcast(m);
        if (Array.TrueForAll(piao, v => v >= 0))
        {
            Deal();
        }
    }

    // 53 tiles in dealing order: 3 rounds of 4 to each seat from the dealer, then one each and the dealer's 14th
    void Deal()
    {
        sbyte[] order = new sbyte[53];
        for (int i = 0; i < 48; i++)
        {
            order[i] = (sbyte)((dealer + i / 4) % 4);
        }
        for (int i = 0; i < 4; i++)
        {
            order[48 + i] = (sbyte)((dealer + i) % 4);
        }
        order[52] = dealer;
        for (int i = 0; i < 53; i++)
        {
            hands[order[i]][wall[i]]++;
            ops.Add(new HandOp { Val = wall[i], Index = (byte)i, Oper = _PaiOper.FAPAI, Site = order[i] });
        }
        wallPos = 53;
        WaitAcks(HandPhase.Deal);
        SendEach(to =>
        {
            MessageDate m = Conn.NewMessage(4, 10);
            m.WriteDate(to);
            m.WriteDate(dealer);
            foreach (sbyte d in dice)
            {
                m.WriteDate(d);
            }
            m.WriteDate((short)CurrJu);
            m.WriteDate((sbyte)37);
            m.WriteDate((sbyte)53);
            for (int i = 0; i < 53; i++)
            {
                m.WriteDate(order[i]);
                m.WriteDate(order[i] == to ? wall[i] : (sbyte)0);
                m.WriteDate((short)i);
            }
            return m;
        });
    }

    void BeginSwap()
    {
        phase = HandPhase.Swap;
        MessageDate m = Conn.NewMessage(4, 16);
        m.WriteDate(dealer);
        m.WriteDate((sbyte)0);
        Broadcast(m);
        foreach (Player p in Seats)
        {
            sbyte site = p.Site;
            if (p.IsBot)
            {
                Later(() => SetSwap(site, BotSwap(site)));
            }
        }
    }

    // three of one suit from the hand, or 4_16 "refused" to the client
    void SetSwap(sbyte site, sbyte[] tiles)
    {
        if (phase != HandPhase.Swap || swapOut[site] != null)
        {
            return;
        }
        sbyte[] left = (sbyte[])hands[site].Clone();
        bool ok = true;
        foreach (sbyte t in tiles)
        {
            ok &= t > 0 && t < 46 && --left[t] >= 0 && Suit(t) == Suit(tiles[0]);
        }
        if (!ok)
        {
            MessageDate refused = Conn.NewMessage(4, 16);
            refused.WriteDate(site);
            refused.WriteDate((sbyte)1);
            Send(Seats[site], refused);
            return;
        }
        hands[site] = left;
        swapOut[site] = tiles;
        ops.Add(new HandOp { Oper = _PaiOper.HUANPAI, Site = site });
        SendEach(to =>
        {
            MessageDate m = Conn.NewMessage(4, 16);
            m.WriteDate(site);
            m.WriteDate((sbyte)2);
            foreach (sbyte t in tiles)
            {
                m.WriteDate(to == site ? t : (sbyte)0);
            }
            return m;
        });
        if (Array.TrueForAll(swapOut, s => s != null))
        {
            EndSwap();
        }
    }

    // the second die gives the direction, as the client's Ui_xuelch_HuanPai.ReSetHuanpaiFlag reads it
    void EndSwap()
    {
        sbyte die = dice[1];
        swapOrient = (sbyte)(die <= 2 ? 3 : die <= 4 ? 2 : 1);
        int shift = swapOrient == 1 ? 1 : swapOrient == 2 ? 2 : 3;
        for (int s = 0; s < 4; s++)
        {
            int to = (s + shift) % 4;
            swapIn[to] = swapOut[s];
            foreach (sbyte t in swapOut[s])
            {
                hands[to][t]++;
            }
        }
        ops.Add(new HandOp { Oper = _PaiOper.HUANPAI, Site = dealer, Hold = die });
        WaitAcks(HandPhase.SwapEnd);
        foreach (Player p in Seats)
        {
            if (p.IsBot)
            {
                continue;
            }
            MessageDate m = Conn.NewMessage(4, 17);
            m.WriteDate(p.Site);
            m.WriteDate(swapOrient);
            m.WriteDate(p.Site);
            foreach (sbyte t in swapIn[p.Site])
            {
                m.WriteDate(t);
            }
            m.WriteDate((byte)0);
            Send(p, m);
        }
    }
    #endregion

    #region turns
    // the dealer plays first, without drawing
    void BeginPlay()
    {
        phase = HandPhase.Turn;
        turn = dealer;
        drawn = 0;
        SendEach(to => Msg_4_20(dealer, _PaiOper.DAPAI_FIR, 0, -1));
        BotTurnLater();
    }

    void Draw(sbyte site)
    {
        if (wallPos >= wall.Length)
        {
            EndHand();
            return;
        }
        short index = (short)wallPos;
        sbyte t = wall[wallPos++];
        hands[site][t]++;
        phase = HandPhase.Turn;
        turn = site;
        drawn = t;
        ops.Add(new HandOp { Val = t, Index = (byte)index, Oper = _PaiOper.FAPAI_2, Site = site });
        SendEach(to => Msg_4_20(site, _PaiOper.FAPAI_2, to == site ? t : (sbyte)0, index));
        BotTurnLater();
    }

    MessageDate Msg_4_20(sbyte site, _PaiOper oper, sbyte tile, short index)
    {
        MessageDate m = Conn.NewMessage(4, 20);
        m.WriteDate(site);
        m.WriteDate((sbyte)oper);
        m.WriteDate(tile);
        m.WriteDate(index);
        m.WriteDate((short)(wall.Length - wallPos));   // tiles left in the wall
        m.WriteDate((sbyte)0);                          // the drawer may act
        return m;
    }

    // 4_21 to everyone: wantOper has a seat's bit set when that seat is NOT to answer (the client answers
    // a discard, with an operation or GUO, only when its bit is clear: Ui_xuelch_uiGameOper.showoper)
    void Echo(sbyte site, _PaiOper oper, sbyte tile, sbyte hold, sbyte wantOper)
    {
        MessageDate m = Conn.NewMessage(4, 21);
        m.WriteDate(site);
        m.WriteDate((byte)oper);
        m.WriteDate(tile);
        m.WriteDate((short)0);
        m.WriteDate(hold);
        m.WriteDate(wantOper);
        Broadcast(m);
        ops.Add(new HandOp { Val = tile, Oper = oper, Site = site, Hold = hold });
    }

    void BotTurnLater()
    {
        if (Seats[turn].IsBot)
        {
            sbyte site = turn;
            Later(() =>
            {
                if (phase != HandPhase.Turn || turn != site)
                {
                    return;
                }
                if (CanHu(site, 0))
                {
                    Hu(site, drawn > 0 && hands[site][drawn] > 0 ? drawn : FirstTile(hands[site]), site, 1);
                    Draw(Next(site));
                }
                else
                {
                    Discard(site, BotDiscard(site));
                }
            });
        }
    }

    // a client's 4_21: in its turn discard, concealed or added kong, self-drawn hu; on a discard hu, peng, kong or pass
    void ClientOper(sbyte site, _PaiOper oper, sbyte tile)
    {
        if (tile < 0 || tile >= 46)
        {
            return;
        }
        sbyte[] hand = hands[site];
        if (phase == HandPhase.Turn && turn == site)
        {
            switch (oper)
            {
                case _PaiOper.CHUPAI:
                    if (hand[tile] > 0)
                    {
                        Discard(site, tile);
                    }
                    break;
                case _PaiOper.AGANG:
                    if (hand[tile] == 4)
                    {
                        hand[tile] -= 4;
                        melds[site].Add(new HandOp { Val = tile, Oper = _PaiOper.AGANG, Site = site });
                        Echo(site, _PaiOper.AGANG, tile, site, 15);
                        Draw(site);
                    }
                    break;
                case _PaiOper.BGANG:
                    int peng = melds[site].FindIndex(x => x.Oper == _PaiOper.PENG && x.Val == tile);
                    if (hand[tile] > 0 && peng >= 0)
                    {
                        hand[tile]--;
                        melds[site][peng] = new HandOp { Val = tile, Oper = _PaiOper.BGANG, Site = site };
                        Echo(site, _PaiOper.BGANG, tile, site, 15);
                        Draw(site);
                    }
                    break;
                case _PaiOper.HU:
                    if (hand[tile] > 0 && CanHu(site, 0))
                    {
                        Hu(site, tile, site, 1);
                        Draw(Next(site));
                    }
                    break;
            }
            return;
        }
        if (phase == HandPhase.Claim && answers[site] == 0)
        {
            bool valid = oper == _PaiOper.HU ? CanHu(site, discard)
                : oper == _PaiOper.PENG ? !hasHu[site] && hand[discard] >= 2
                : oper == _PaiOper.MGANG && !hasHu[site] && hand[discard] == 3;
            answers[site] = valid ? oper : _PaiOper.GUO;
            if (Array.TrueForAll(answers, a => a != 0))
            {
                ResolveClaim();
            }
        }
    }

    void Discard(sbyte site, sbyte tile)
    {
        hands[site][tile]--;
        discard = tile;
        discardSite = site;
        drawn = 0;
        phase = HandPhase.Claim;
        answers = new _PaiOper[4];
        sbyte wantOper = 15;
        for (sbyte s = 0; s < 4; s++)
        {
            bool mayClaim = s != site && !Seats[s].IsBot && (CanHu(s, tile) || !hasHu[s] && hands[s][tile] >= 2);
            if (mayClaim)
            {
                wantOper &= (sbyte)~(1 << s);
            }
            else
            {
                answers[s] = _PaiOper.GUO;
            }
        }
        Echo(site, _PaiOper.CHUPAI, tile, 0, wantOper);
        if (wantOper == 15 && Array.Exists(Seats, b => b.IsBot && b.Site != site && CanHu(b.Site, tile)))
        {
            Later(ResolveClaim);    // a bot takes a hu after it thinks, as a player's client offers it only 0.1 s after the discard
        }
        else if (wantOper == 15)
        {
            ResolveClaim();
        }
    }

    // every answer is in: hu (bots whenever they can; several on one discard are scored together) before kong
    // and peng, else the next seat draws
    void ResolveClaim()
    {
        if (phase != HandPhase.Claim)
        {
            return;
        }
        List<sbyte> hus = new List<sbyte>();
        for (int k = 1; k < 4; k++)
        {
            sbyte s = (sbyte)((discardSite + k) % 4);
            if (Seats[s].IsBot ? CanHu(s, discard) : answers[s] == _PaiOper.HU)
            {
                hus.Add(s);
            }
        }
        foreach (sbyte s in hus)
        {
            Hu(s, discard, discardSite, hus.Count);
        }
        if (hus.Count > 0)
        {
            Draw(Next(hus[hus.Count - 1]));
            return;
        }
        for (int k = 1; k < 4; k++)
        {
            sbyte s = (sbyte)((discardSite + k) % 4);
            if (answers[s] == _PaiOper.PENG)
            {
                hands[s][discard] -= 2;
                melds[s].Add(new HandOp { Val = discard, Oper = _PaiOper.PENG, Site = s, Hold = discardSite });
                phase = HandPhase.Turn;
                turn = s;
                drawn = 0;
                Echo(s, _PaiOper.PENG, discard, discardSite, 15);
                return;
            }
            if (answers[s] == _PaiOper.MGANG)
            {
                hands[s][discard] -= 3;
                melds[s].Add(new HandOp { Val = discard, Oper = _PaiOper.MGANG, Site = s, Hold = discardSite });
                Echo(s, _PaiOper.MGANG, discard, discardSite, 15);
                Draw(s);
                return;
            }
        }
        Draw(Next(discardSite));
    }

    // a hu (from == site: self-drawn) and its plain score: dijin from the discarder, or twice dijin from each
    // other seat for self-drawn; huNum: the hus on this discard, which the client shows together
    void Hu(sbyte site, sbyte tile, sbyte from, int huNum)
    {
        int kind = HuKind(site, from == site ? (sbyte)0 : tile);
        if (from == site)
        {
            hands[site][tile]--;
        }
        hasHu[site] = true;
        if (firstHu < 0)
        {
            firstHu = site;
        }
        Echo(site, _PaiOper.HU, tile, from, 15);

        int win = Dijin * (from == site ? 2 : 1);
        int[] change = new int[4];
        int[] kinds = new int[4];
        for (int i = 0; i < 4; i++)
        {
            if (i != site && (from == site || i == from))
            {
                change[i] = -win;
                change[site] += win;
            }
        }
        kinds[site] = kind;
        Charge(site, huNum, change, kinds);

        byte[] name = Encoding.UTF8.GetBytes(huNames[kind]);
        MessageDate m = Conn.NewMessage(4, 40);
        m.WriteDate(site);
        m.WriteDate((byte)kind);
        m.WriteDate(tile);
        m.WriteDate(0);     // piao score
        m.WriteDate(0);     // max score
        m.WriteDate((sbyte)_PaiOper.HU);
        m.WriteDate((sbyte)name.Length);
        m.WriteDate(name);
        m.WriteDate(0);
        m.WriteDate(from == site ? (sbyte)-1 : from);
        m.WriteDate(0L);
        WriteScores(m, change);
        m.WriteDate((sbyte)huNum);  // hus shown together (GameSDK.G_Piaofen's maybeHuNum)
        Broadcast(m);
    }

    // score changes on the seats, kept for the hand's end and its replay (a SUANFEN step)
    void Charge(sbyte site, int huNum, int[] change, int[] kinds)
    {
        for (int i = 0; i < 4; i++)
        {
            Seats[i].Score += change[i];
            handScores[i] += change[i];
        }
        ops.Add(new HandOp { Index = (byte)huNum, Oper = _PaiOper.SUANFEN, Site = site, Hold = (sbyte)suanfenChange.Count });
        suanfenChange.Add(change);
        suanfenKind.Add(kinds);
    }

    // each seat's score and change (the tail of 4_40)
    void WriteScores(MessageDate m, int[] change)
    {
        m.WriteDate((sbyte)4);
        for (sbyte i = 0; i < 4; i++)
        {
            m.WriteDate(i);
            m.WriteDate(Seats[i].Score);
            m.WriteDate(change[i]);
        }
    }

    // 查花猪/查大叫 at the wall's end, of the seats that have not hu'd: one still holding three suits is 花猪 (state 3) and
    // pays the stake to each seat that is not; another that is not ready is 未听 (state 4) and pays it to each ready seat.
    // Ready as _MJHelper.getTingPaiList judges it, with the seat's own melds (that call reads the client's)
    void CheckUnfinished()
    {
        sbyte[] state = new sbyte[4];
        bool[] ready = new bool[4];
        for (sbyte s = 0; s < 4; s++)
        {
            int[] perSuit = HeldSuits(s);
            for (int b = 8; b <= 30; b += 11)
            {
                for (sbyte v = (sbyte)(b + 1); v <= b + 9; v++)
                {
                    ready[s] |= hands[s][v] < 4 && CanHu(s, v);
                }
            }
            state[s] = (sbyte)(hasHu[s] ? 0 : Array.TrueForAll(perSuit, n => n > 0) ? 3 : ready[s] ? 0 : 4);
        }
        int[] change = new int[4];
        for (int from = 0; from < 4; from++)
        {
            for (int to = 0; to < 4; to++)
            {
                if (state[from] == 3 && state[to] != 3 || state[from] == 4 && state[to] == 0 && ready[to])
                {
                    change[from] -= Dijin;
                    change[to] += Dijin;
                }
            }
        }
        if (Array.TrueForAll(change, c => c == 0))
        {
            return;
        }
        Charge((sbyte)Array.FindIndex(state, st => st != 0), 1, change, new int[4]);
        MessageDate m = Conn.NewMessage(4, 40);
        m.WriteDate((sbyte)-1);     // no seat of its own
        m.WriteDate((byte)0);
        m.WriteDate((sbyte)0);
        m.WriteDate(0);
        m.WriteDate(0);
        m.WriteDate((sbyte)_PaiOper.CHAHUAZHU);
        foreach (sbyte st in state)
        {
            m.WriteDate(st);
        }
        m.WriteDate(new byte[4]);   // no names: the client names 花猪 and 未听 by their state
        WriteScores(m, change);
        Broadcast(m);
    }

    // the wall is empty: the seats that have not hu'd are checked, hands revealed (4_49), the hand recorded, the hall told
    void EndHand()
    {
        HandRunning = false;
        handGen++;
        CheckUnfinished();
        if (firstHu < 0)
        {
            MessageDate huang = Conn.NewMessage(4, 50);
            huang.WriteDate((sbyte)2);
            huang.WriteDate((sbyte)0);
            huang.WriteDate((sbyte)0);
            Broadcast(huang);
        }
        MessageDate m = Conn.NewMessage(4, 49);
        m.WriteDate((sbyte)4);
        for (sbyte s = 0; s < 4; s++)
        {
            m.WriteDate(s);
            List<sbyte> kinds = new List<sbyte>();
            for (sbyte v = 1; v < 46; v++)
            {
                if (hands[s][v] > 0)
                {
                    kinds.Add(v);
                }
            }
            m.WriteDate((sbyte)kinds.Count);
            foreach (sbyte v in kinds)
            {
                m.WriteDate(v);
                m.WriteDate(hands[s][v]);
            }
        }
        for (sbyte s = 0; s < 4; s++)
        {
            m.WriteDate(s);
            m.WriteDate((sbyte)0);  // no self-drawn tile held apart
        }
        m.WriteDate((sbyte)0);      // no wall left
        List<sbyte> gangSeats = new List<sbyte>();
        for (sbyte s = 0; s < 4; s++)
        {
            if (melds[s].Exists(x => x.Oper == _PaiOper.AGANG))
            {
                gangSeats.Add(s);
            }
        }
        m.WriteDate((sbyte)gangSeats.Count);
        foreach (sbyte s in gangSeats)
        {
            List<HandOp> concealed = melds[s].FindAll(x => x.Oper == _PaiOper.AGANG);
            m.WriteDate(s);
            m.WriteDate((sbyte)concealed.Count);
            foreach (HandOp g in concealed)
            {
                m.WriteDate(g.Val);
            }
        }
        Broadcast(m);

        int zjid = Interlocked.Increment(ref lastZjid);
        Replays.Put(Id, zjid, CurrJu, ReplayBlob());
        Hands.Add(new HandResult { Zjid = zjid, Time = Hall.Now, Scores = handScores });
        if (firstHu >= 0)
        {
            dealer = firstHu;
        }
        OnHandOver(CurrJu >= MaxJu);
    }
    #endregion

    #region rules and bots
    static int Suit(int v)
    {
        return (v - 8) / 11;
    }

    static sbyte Next(sbyte site)
    {
        return (sbyte)((site + 1) % 4);
    }

    static int TileCount(sbyte[] hand)
    {
        int n = 0;
        foreach (sbyte c in hand)
        {
            n += c;
        }
        return n;
    }

    static sbyte FirstTile(sbyte[] hand)
    {
        return (sbyte)Array.FindIndex(hand, c => c > 0);
    }

    // the hand (with pai, if given) is sets and one pair, and with the melds holds at most two suits:
    // judged by the project's own rules
    bool CanHu(sbyte site, sbyte pai)
    {
        List<_HuaSe> meldSuits = new List<_HuaSe>();
        foreach (HandOp meld in melds[site])
        {
            meldSuits.Add(_MJHelper.Self.GetHuaseByPaiVal(meld.Val));
        }
        return _MJHelper.Self.CanHu((sbyte[])hands[site].Clone(), pai, meldSuits);
    }

    // 1 屁胡, 2 碰碰胡 (pungs and a pair), 3 清一色 (one suit), 4 清碰 (both)
    int HuKind(sbyte site, sbyte pai)
    {
        sbyte[] c = (sbyte[])hands[site].Clone();
        if (pai > 0)
        {
            c[pai]++;
        }
        int suit = -1;
        bool oneSuit = true;
        int pairs = 0;
        bool pungs = true;
        for (int v = 1; v < 46; v++)
        {
            if (c[v] == 0)
            {
                continue;
            }
            oneSuit &= suit < 0 || suit == Suit(v);
            suit = Suit(v);
            pairs += c[v] == 2 ? 1 : 0;
            pungs &= c[v] == 2 || c[v] == 3;
        }
        foreach (HandOp meld in melds[site])
        {
            oneSuit &= Suit(meld.Val) == suit;
        }
        pungs &= pairs == 1;
        return oneSuit ? (pungs ? 4 : 3) : (pungs ? 2 : 1);
    }

    // three of the suit with the fewest tiles (at least three)
    sbyte[] BotSwap(sbyte site)
    {
        int[] perSuit = SuitCounts(hands[site]);
        int give = -1;
        for (int s = 0; s < 3; s++)
        {
            if (perSuit[s] >= 3 && (give < 0 || perSuit[s] < perSuit[give]))
            {
                give = s;
            }
        }
        List<sbyte> tiles = new List<sbyte>();
        for (int v = 1; v < 46 && tiles.Count < 3; v++)
        {
            for (int k = 0; k < hands[site][v] && tiles.Count < 3 && Suit(v) == give; k++)
            {
                tiles.Add((sbyte)v);
            }
        }
        return tiles.ToArray();
    }

    static int[] SuitCounts(sbyte[] hand)
    {
        int[] perSuit = new int[3];
        for (int v = 1; v < 46; v++)
        {
            if (hand[v] > 0)
            {
                perSuit[Suit(v)] += hand[v];
            }
        }
        return perSuit;
    }

    // the tiles a seat holds of each suit, its melds' too
    int[] HeldSuits(sbyte site)
    {
        int[] perSuit = SuitCounts(hands[site]);
        foreach (HandOp meld in melds[site])
        {
            perSuit[Suit(meld.Val)] += 3;
        }
        return perSuit;
    }

    // after a hu the drawn tile; else a tile of a third suit, then the least connected tile
    sbyte BotDiscard(sbyte site)
    {
        sbyte[] h = hands[site];
        if (hasHu[site] && drawn > 0 && h[drawn] > 0)
        {
            return drawn;
        }
        int[] perSuit = HeldSuits(site);
        int fewest = -1;
        for (int s = 0; s < 3; s++)
        {
            if (perSuit[s] > 0 && (fewest < 0 || perSuit[s] < perSuit[fewest]))
            {
                fewest = s;
            }
        }
        bool threeSuits = Array.TrueForAll(perSuit, n => n > 0);
        sbyte best = 0;
        int bestScore = int.MaxValue;
        for (int v = 9; v <= 39; v++)
        {
            if (h[v] == 0)
            {
                continue;
            }
            int score = (h[v] - 1) * 3 + (h[v - 1] > 0 ? 2 : 0) + (h[v + 1] > 0 ? 2 : 0) + (h[v - 2] > 0 ? 1 : 0) + (h[v + 2] > 0 ? 1 : 0);
            if (threeSuits && Suit(v) == fewest)
            {
                score -= 100;
            }
            if (score < bestScore)
            {
                best = (sbyte)v;
                bestScore = score;
            }
        }
        return best;
    }
    #endregion

    #region sending and timing
    // a message made for each receiver: its seat, -1 for watchers (hidden tiles are 0 to the others)
    void SendEach(Func<sbyte, MessageDate> make)
    {
        foreach (Player p in Seats)
        {
            if (!p.IsBot)
            {
                Send(p, make(p.Site));
            }
        }
        foreach (Player p in Watchers)
        {
            Send(p, make(-1));
        }
    }

    // a bot's action after a short delay, dropped if the hand has ended meanwhile
    void Later(Action action)
    {
        int gen = handGen;
        Task.Delay(BotDelayMs).ContinueWith(_ =>
        {
            lock (Hall.Sync)
            {
                try
                {
                    if (gen == handGen && HandRunning)
                    {
                        action();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("server: room {0} bot action failed: {1}", Id, e);
                }
            }
        });
    }
    #endregion
}
