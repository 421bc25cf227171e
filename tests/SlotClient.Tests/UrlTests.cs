/*
 * Checks URL building: relative API paths gain the server prefix, absolute URLs pass through
 * unchanged, and query values are percent-encoded.
 */
using Xunit;

public class UrlTests
{
	[Fact]
	public void ApiPathsGoToTheServerPrefixAndFullUrlsStay()
	{
		Assert.Equal(URLs.URL_PREFIX + URLs.LOGIN_URL, URLs.getFullURL(URLs.LOGIN_URL));
		Assert.Equal("http://127.0.0.1:1/x", URLs.getFullURL("http://127.0.0.1:1/x"));
	}

	[Fact]
	public void QueryValuesReachTheServerWhole()
	{
		var param = new System.Collections.Generic.Dictionary<string, string> { { "name", "Ann & Lee=1" } };
		// The expected URL has "&" right after "?", and the space, "&" and "=" are encoded, so the
		// server reads the whole value as one parameter.
		Assert.Equal("http://h/api?&name=Ann%20%26%20Lee%3D1", DALROVAN.HitMillions.HttpHelper.BuildHttpGetURL("http://h/api", param));
	}
}
