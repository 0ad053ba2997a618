namespace StarGame
{
	/// <summary>
	/// What a def button carries in its Tag: its response category and its picture file.
	/// </summary>
	public class ButtonTag
	{
		public string strCat = string.Empty;
		public string strPic = string.Empty;
	}
}
