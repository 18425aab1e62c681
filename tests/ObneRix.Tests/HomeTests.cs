/*
 * Renders the home page and waits up to ten seconds for two category names and one product name to
 * appear in its markup.
 */
using Bunit;
using ObneRix.Pages;

namespace ObneRix.Tests;

public class HomeTests : AppTest
{
    [Fact]
    public void Home_shows_the_stand_ins_categories_and_products()
    {
        var cut = Render<HomePage>();


        cut.WaitForAssertion(() =>
        {
            Assert.Contains("Lavash", cut.Markup);
            Assert.Contains("Burgerlar", cut.Markup);
            Assert.Contains("KLASSIK LAVASH", cut.Markup);
        }, TimeSpan.FromSeconds(10));
    }
}
