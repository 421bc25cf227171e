using Xunit;

public class UrlTests
{
	[Fact]
	public void ApiPathsGoToTheServerPrefixAndFullUrlsStay()
	{
		Assert.Equal(URLs.URL_PREFIX + URLs.LOGIN_URL, URLs.getFullURL(URLs.LOGIN_URL));
		Assert.Equal("http://127.0.0.1:1/x", URLs.getFullURL("http://127.0.0.1:1/x"));
	}
}
