/*
 * Deep-copies an object by writing it to a XAML string and loading it back, so only state that
 * XamlWriter writes survives.
 */
using System.IO;
using System.Windows.Markup;
using System.Xml;
using Platform;

namespace VALLEVEX.Viewers
{
	public partial class Clone
	{
		public Clone()
		{
			StubHolder.DoNothing();
			InitializeInstance(this);
		}

		public static object CloneObject(object obj)
		{
			using (StringReader input = new StringReader(XamlWriter.Save(obj)))
			{
				return XamlReader.Load(XmlReader.Create(input));
			}
		}
	}
}
