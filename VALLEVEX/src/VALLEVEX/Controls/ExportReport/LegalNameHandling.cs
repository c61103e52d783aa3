/*
 * Holds a name paired with a legality flag; both are fixed by the constructor.
 */
namespace VALLEVEX.Controls.ExportReport
{
  public class LegalNameHandling
  {
    public LegalNameHandling(string name, bool isLegal)
    {
      this.Name = name;
      this.IsLegal = isLegal;
    }

    public string Name
    {
      get;
      private set;
    }

    public bool IsLegal
    {
      get;
      private set;
    }
  }
}
