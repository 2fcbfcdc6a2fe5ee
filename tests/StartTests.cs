using Xunit;

public class StartTests
{
    [Fact]
    public void StartBringsUpLoginScreenWithVisitorButtonAndAgreement()
    {
        Player player = Harness.StartClient();
        string shown = player.Until("btn_Visitors");
        Assert.Contains("hall_Login(Clone)/root/btn_Visitors [tap]", shown);
        Assert.Contains("hall_Login(Clone)/root/agreement/Toggle toggle off", shown);
    }
}
