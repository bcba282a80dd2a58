/*
 * Maps int keys to UIPage objects; CleanUp empties the map and then forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;

namespace  Lifelong.Silverlight.Designer
{

  [DebuggerDisplay("Count = {Count}")]
  public class UIPages : Dictionary<int, UIPage>
  {
      public void CleanUp()
      {
          base.Clear();
          GC.Collect();
      }

      public UIPages() { }    
  }
}
