#if UNITY_EDITOR || UNITY_ANDROID
public class GooglePlayGamesConstants {
}
#endif
