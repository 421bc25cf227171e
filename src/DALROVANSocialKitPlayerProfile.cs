// A friend's profile as the social kit reads it from the Graph API.
public class DALROVANSocialKitPlayerProfile
{
	public string userId;
	public string userName;
	public string picUrl;
}
