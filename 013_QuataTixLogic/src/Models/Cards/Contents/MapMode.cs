/*
 * Three map display modes with explicit values; Standard, being zero, is the default.
 */
namespace QuataTix.Logic.Models.Cards.Contents
{
  public enum MapMode
  {
    Standard = 0,
    Hybrid = 1,
    Satellite = 2,
  }
}
