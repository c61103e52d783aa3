namespace VALLEVEX.Viewers
{
	public partial class AFIBSplitter
	{
		/// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
		static void InitializeInstance(object o) { }

		private partial class SampleRange
		{
			public SampleRange(long start, long end)
			{
				Start = start;
				End = end;
			}
		}
	}
}
