namespace GooglePlayGames.BasicApi {
  /// <summary>
  /// Common types and utilities used throughout the API.
  /// </summary>
  public class CommonTypesUtil {
    /// <summary>
    /// Whether a given status code indicates success.
    /// </summary>
    /// <returns><c>true</c>, if status was successful, <c>false</c> otherwise.</returns>
    /// <param name="status">Status.</param>
    public static bool StatusIsSuccess(ResponseStatus status) {
      return status > 0;
    }
  }    // class CommonTypesUtil
} // namespace GooglePlayGames.BasicApi
