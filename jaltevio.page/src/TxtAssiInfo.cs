namespace jaltevio.page
{
	/// <summary>
	/// 便签属性，保存在便签 RichTextBox 的 Tag 中
	/// </summary>
	public struct TxtAssiInfo
	{
		public string title;
		public bool ishide;
		public bool wrap;
		public bool encrypt;
		public bool islock;

		public TxtAssiInfo(string title)
		{
			this.title = title;
			ishide = false;
			wrap = true;
			encrypt = false;
			islock = false;
		}
	}
}
