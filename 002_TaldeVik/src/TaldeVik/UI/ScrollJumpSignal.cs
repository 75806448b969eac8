/*
 * Signal carrying the index a scroll list should jump to.
 */
using Zenject;

namespace TaldeVik.UI
{
  public class ScrollJumpSignal : Signal<ScrollJumpSignal, int>{}
}
