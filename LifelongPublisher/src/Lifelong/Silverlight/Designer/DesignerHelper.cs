/*
 * Exposes one static field through which any code can set and read a shared sequence of canvas
 * item controls.
 */
using Lifelong.BusinessTier;
using System.Collections.Generic;


namespace Lifelong.Silverlight.Designer
{
  public class DesignerHelper
  {
    public static IEnumerable<Lifelong.Silverlight.Designer.CanvasItemControl> ClipboardCanvasItemControls;
  }
}
