// Stand-in for the social-integration SDK: the answers it gives (Code 10 is success).
using com.jalletia.socialworker;

public class BaseResponse
{
    /// <summary>The answer's code: Success (10) or an error code.</summary>
    public const int Success = 10;

    public int Code { get; set; }

    public string Text { get; set; }
}

public class LoginResponse : BaseResponse
{
    public string UserId { get; set; }

    public SocialNetworkType Type { get; set; }

    public string AccessToken { get; set; }

    public LoginResponseStep currentStep { get; set; }
}
