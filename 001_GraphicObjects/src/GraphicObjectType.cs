/*
 * Names the kinds of graphic object; GraphPoint and GraphText set theirs in their constructors.
 */
namespace GraphicObjects
{
  public enum GraphicObjectType
  {
    Line, Text, Point
  }
}
