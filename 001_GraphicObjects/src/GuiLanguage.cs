/*
 * Interface languages; GraphPoint.ToString prefers the English title when English is selected.
 */
namespace GraphicObjects
{
  public enum GuiLanguage
  {
    German, English
  }
}
