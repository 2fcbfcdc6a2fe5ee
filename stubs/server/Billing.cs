// Part of the stand-in for the game's servers: the billing — the iOS receipt check (IosPay.cs posts to
// https://iospay.jalrevex.example/ios/callback.html) and the Android shell's orders (the shop's doAndroidMessage 4).
// Everything is unpaid unless a test's own call marks it paid (PayReceipt, PayOrder); no setting or command does.
// A paid purchase adds its diamonds to the user, is kept for the shop's record tab (User.Purchases) and is pushed
// to the user if connected (2_12 the new coin, 2_13 type 1).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json;

public class Billing
{
    Hall hall;
    Dictionary<string, int> paidReceipts = new Dictionary<string, int>();     // receipt -> diamonds, until confirmed

    public Billing(Hall hall)
    {
        this.hall = hall;
    }

    // tests: the App Store took the payment of this receipt (the jsonstr of the shell's 1002): the next check confirms it
    public void PayReceipt(string receipt, int diamonds)
    {
        lock (hall.Sync)
        {
            paidReceipts[receipt] = diamonds;
        }
    }

    // tests: the payment of an Android order went through; order: the JSON of the shop's doAndroidMessage 4, whose
    // data.uid is the buyer
    public void PayOrder(string order, int diamonds)
    {
        lock (hall.Sync)
        {
            string uid = JsonDocument.Parse(order).RootElement.GetProperty("data").GetProperty("uid").GetString();
            Paid(hall.FindUser(int.Parse(uid)), MessageDate.JalrevexPwdMd5(order), diamonds);
        }
    }

    // the receipt check of user u (under Hall.Sync), chk made as the client makes it -> httpIosPayRet: ret "1" paid
    // (once), "2" unpaid, "0" a wrong chk (the client drops the receipt)
    public object Check(User u, NameValueCollection form)
    {
        string receipt = form["payinfo"] ?? string.Empty;
        string key = MessageDate.JalrevexPwdMd5(receipt);
        string chk = MessageDate.JalrevexPwdMd5(form["uid"] + form["mach"] + form["area"] + form["gid"] + form["sp"] + form["qd"] + form["apkid"] + receipt);
        int diamonds;
        string ret = "2";
        if (chk != form["chk"])
        {
            ret = "0";
        }
        else if (u != null && paidReceipts.Remove(receipt, out diamonds))
        {
            Paid(u, key, diamonds);
            ret = "1";
        }
        Console.WriteLine("server: ios receipt {0} of {1}: ret {2}", key, form["uid"], ret);
        return new { ret = ret };
    }

    void Paid(User u, string ckey, int diamonds)
    {
        u.Coins += diamonds;
        u.Purchases.Add(new { ckey = ckey, val = diamonds, dtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), state = 1 });
        if (u.Conn == null)
        {
            return;
        }
        MessageDate coin = Conn.NewMessage(2, 12);
        coin.WriteDate((sbyte)1);
        coin.WriteDate((long)u.Coins);
        u.Conn.Send(coin);
        MessageDate tip = Conn.NewMessage(2, 13);
        tip.WriteDate((sbyte)1);    // 1: paid (the client fetches the record tab again)
        tip.WriteDate(0);
        tip.WriteStringLen("充值成功，获得" + diamonds + "张房卡");
        u.Conn.Send(tip);
    }
}
