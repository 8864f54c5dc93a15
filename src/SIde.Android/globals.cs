/// <summary>
/// Process-wide static flag isSaved, false until a caller sets it.
/// </summary>
public static class globals
{
	public static bool isSaved = false;
}
