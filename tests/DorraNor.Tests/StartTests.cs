namespace DorraNor.Tests;

[Collection("App")]
public class StartTests(AppFixture app)
{
    [Fact]
    public async Task LogInOpensTheShiftsWithTheFlyoutItemsTheSetupTurnsOn()
    {
        var phone = await app.LogIn();
        Assert.Contains("== Shifts ==", phone.Screen);
        Assert.Contains("Profile", phone.Screen);
    }
}
