using System.Collections.Generic;
using System.Linq;
using xuelch;
using Xunit;

// _MJHelper's rules through _AiPlayer, set up and fed as GameSDK does (seat 0 is the player).
// Tiles: tiao 9-17, wan 20-28, tong 31-39.
public class RulesTests
{
    // G_Init + G_Begin: a new _AiPlayer for my seat, dealt these tiles (and other seats' tiles it ignores)
    static _AiPlayer Deal(params sbyte[] tiles)
    {
        DeskHelper.Self.Init();
        DeskHelper.Self.MySite = 0;
        DeskData.Self.Init();
        GameSDK.Self.CurrAiPlayer = new _AiPlayer(DeskHelper.Self.MySite);
        List<IndexPai> dealt = tiles.Select((t, i) => new IndexPai { paiIndex = (short)i, paiVal = t, playerSite = 0 }).ToList();
        dealt.Add(new IndexPai { paiIndex = 99, paiVal = 33, playerSite = 1 });
        GameSDK.Self.CurrAiPlayer.Fapai(dealt);
        return GameSDK.Self.CurrAiPlayer;
    }

    // G_Qipai + playQipaiAni: I draw pai
    static List<_PaiOper> Draw(_AiPlayer ai, sbyte pai)
    {
        ai.QiPai(0, pai);
        ai.CheckOperSelf(pai);
        return ai.AllCanOper.Select(o => o.PaiOper).ToList();
    }

    // G_Oper + playDapaiAni: another seat did oper (discard by default) with pai
    static List<_PaiOper> Other(_AiPlayer ai, sbyte pai, _PaiOper oper = _PaiOper.CHUPAI)
    {
        Set(1, oper, pai);
        ai.Oper();
        ai.CheckOperOther(pai);
        return ai.AllCanOper.Select(o => o.PaiOper).ToList();
    }

    // G_Oper of my own peng/gang/discard
    static void Mine(_AiPlayer ai, _PaiOper oper, sbyte pai)
    {
        Set(0, oper, pai);
        ai.Oper();
    }

    static void Set(sbyte site, _PaiOper oper, sbyte pai)
    {
        DeskData.Self.CurrPlayerSite = site;
        DeskData.Self.CurrOper = oper;
        DeskData.Self.CurrPaiVal = pai;
    }

    // 123 456 tiao, 111 wan, 67 wan, 99 wan: waits on 5 wan (24) and 8 wan (27)
    static readonly sbyte[] Waiting = { 9, 10, 11, 12, 13, 14, 20, 20, 20, 25, 26, 28, 28 };

    [Fact]
    public void HuOnOwnDrawAndOnDiscard()
    {
        _AiPlayer ai = Deal(Waiting);
        Assert.Contains(_PaiOper.HU, Draw(ai, 27));
        Assert.Equal(27, ai.AllCanOper.Single(o => o.PaiOper == _PaiOper.HU).PaiVal);
        Assert.True(DeskData.Self.IsAskingServerHu);       // asked the server (4_22)

        ai = Deal(Waiting);
        Assert.DoesNotContain(_PaiOper.HU, Draw(ai, 23));

        ai = Deal(Waiting);
        Assert.Contains(_PaiOper.HU, Other(ai, 24));
        Assert.DoesNotContain(_PaiOper.HU, Other(ai, 23));
        Assert.Equal(Deal(Waiting).HandsPai, ai.HandsPai);  // asking leaves the hand as it was
    }

    [Fact]
    public void NoHuWithThreeSuitsInHandOrMelds()
    {
        // 123 tiao, 123 wan, 123 tong, 444 tong, 5 tong: a whole shape, but three suits
        _AiPlayer ai = Deal(9, 10, 11, 20, 21, 22, 31, 32, 33, 34, 34, 34, 35);
        Assert.DoesNotContain(_PaiOper.HU, Other(ai, 35));
        Assert.Empty(_MJHelper.Self.getTingPaiList(ai.HandsPai));

        // tiao 1-9 and 1 wan in hand after a peng of 1 tong: waiting on 1 wan would make three suits
        ai = Deal(31, 31, 9, 10, 11, 12, 13, 14, 15, 16, 17, 20, 28);
        Assert.Contains(_PaiOper.PENG, Other(ai, 31));
        Mine(ai, _PaiOper.PENG, 31);
        Mine(ai, _PaiOper.CHUPAI, 28);
        Assert.DoesNotContain(_PaiOper.HU, Other(ai, 20));
        Assert.Empty(_MJHelper.Self.getTingPaiList(ai.HandsPai));
        Draw(ai, 12);                                       // keeping 4 tiao instead of 1 wan, it may hu (tiao + the tong peng)
        Mine(ai, _PaiOper.CHUPAI, 20);
        Assert.Contains(_PaiOper.HU, Other(ai, 12));

        // the melds' suits given by the caller (the server's seats) stay as they were: with a tong meld, a tiao hand
        // and then a wan hand may each hu
        List<_HuaSe> melds = new List<_HuaSe> { _HuaSe.Tong };
        foreach (sbyte b in new sbyte[] { 8, 19 })
        {
            sbyte[] hand = new sbyte[46];
            foreach (int r in new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 5, 5 }) hand[b + r]++;
            Assert.True(_MJHelper.Self.CanHu(hand, 0, melds));
        }
        Assert.Equal(new[] { _HuaSe.Tong }, melds);
    }

    [Fact]
    public void PengAndMingAnBuGangOffered()
    {
        _AiPlayer ai = Deal(9, 9, 20, 20, 20, 24, 24, 24, 24, 26, 27, 28, 12);
        Assert.Equal(new[] { _PaiOper.PENG }, Other(ai, 9));
        Assert.Equal(new[] { _PaiOper.PENG, _PaiOper.MGANG }, Other(ai, 20));
        Assert.Empty(Other(ai, 12));
        Assert.Empty(Other(ai, 9, _PaiOper.BGANG));          // no peng of a gang's tile
        DeskData.Self.CantPengArr.Add(9);                   // passed on 9 this round
        Assert.Empty(Other(ai, 9));
        DeskData.Self.CantPengArr.Clear();
        DeskData.Self.HuStateArray[0] = true;               // after a hu: no more peng
        Assert.DoesNotContain(_PaiOper.PENG, Other(ai, 20));
        DeskData.Self.HuStateArray[0] = false;

        Mine(ai, _PaiOper.PENG, 9);
        ai.CheckOperSelf(0);                                // after the peng, my turn: an gang of the four 4 wan
        Assert.Equal(24, ai.AllCanOper.Single(o => o.PaiOper == _PaiOper.AGANG).PaiVal);
        Assert.DoesNotContain(_PaiOper.BGANG, ai.AllCanOper.Select(o => o.PaiOper));
        Mine(ai, _PaiOper.CHUPAI, 12);
        List<_PaiOper> offered = Draw(ai, 9);               // the fourth 1 tiao: bu gang on the peng
        Assert.Contains(_PaiOper.BGANG, offered);
        Assert.Equal(9, ai.AllCanOper.Single(o => o.PaiOper == _PaiOper.BGANG).PaiVal);
        Assert.Contains(_PaiOper.AGANG, offered);
    }

    [Fact]
    public void TingListOfWaitingHands()
    {
        // 1112345678999 tiao waits on every tiao, none outside the suit
        _AiPlayer ai = Deal(9, 9, 9, 10, 11, 12, 13, 14, 15, 16, 17, 17, 17);
        Assert.Equal(new sbyte[] { 9, 10, 11, 12, 13, 14, 15, 16, 17 }, _MJHelper.Self.getTingPaiList(ai.HandsPai));
        // drawing 1 wan: discard it to ting (the ting button, CanDachuTingDic, CanHuArr)
        Assert.Contains(_PaiOper.CTING, Draw(ai, 20));
        Assert.Equal(new sbyte[] { 9, 10, 11, 12, 13, 14, 15, 16, 17 }, DeskData.Self.CanDachuTingDic[20]);
        Assert.Equal(DeskData.Self.CanDachuTingDic.Values.SelectMany(v => v).Distinct().OrderBy(v => v), DeskData.Self.CanHuArr);
        // with 14 tiles (the ting mark after my draw, the 听 button's hover): the waits of all those discards, as its click shows
        Assert.Equal(DeskData.Self.CanHuArr, _MJHelper.Self.getTingPaiList(ai.HandsPai));

        // 8 9 wan waits only on 7 wan (no sequence across the gap); a wait on a tile held four times is no wait
        ai = Deal(9, 9, 9, 10, 11, 12, 13, 14, 15, 20, 20, 27, 28);
        Assert.Equal(new sbyte[] { 26 }, _MJHelper.Self.getTingPaiList(ai.HandsPai));
        ai = Deal(20, 20, 20, 20, 21, 22, 23, 9, 9, 9, 13, 14, 15);
        Assert.Contains((sbyte)23, _MJHelper.Self.getTingPaiList(ai.HandsPai));
        Assert.DoesNotContain((sbyte)20, _MJHelper.Self.getTingPaiList(ai.HandsPai));
    }
}
