/*
 * Three Bgm modes numbered implicitly from zero, so None is the default.
 */
namespace QuataTix.Logic.Models.Cards.Gadgets
{
  public enum BgmMode
  {
    None,
    Continue,
    New
  }
}
