/*
 * Renders the client's Login page through ClientContext and checks that it has one email field,
 * one password field, three login-type radio buttons and a submit button whose text contains Sign
 * in.
 */
using Bunit;
using Prirovan.DigitalLabJournal.Client.Pages.Account;

namespace Prirovan.DigitalLabJournal.Tests.ClientLogIn;

public sealed class LoginPageTests
{
    [Fact]
    public async Task Login_page_renders_the_form_with_the_login_type_choice()
    {
        await using var client = new ClientContext();

        var page = client.Render<Login>();

        Assert.Single(page.FindAll("input[type=email]"));
        Assert.Single(page.FindAll("input[type=password]"));
        Assert.Equal(3, page.FindAll("input[type=radio]").Count);
        Assert.Contains("Sign in", page.Find("button[type=submit]").TextContent);
    }
}
