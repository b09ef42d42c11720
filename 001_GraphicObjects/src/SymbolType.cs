/*
 * Point marker shapes, whose explicit values 1 to 3 match the S attribute codes.
 */
namespace GraphicObjects
{
  public enum SymbolType
  {
    Circle = 1, Diamond = 2, Square = 3
  }
}
