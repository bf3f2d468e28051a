/// <summary>
/// Result codes of the social SDK's answers (LoginResponse.Code and the like).
/// </summary>
public enum SocialErrorCode
{
    NoError = 10
}
