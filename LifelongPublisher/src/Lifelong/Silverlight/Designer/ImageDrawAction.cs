/*
 * Holds one image operation as a name and a parameter, written and read as "name|parameter".
 */
using System;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.Designer
{
  public class ImageDrawAction
  {
      public string ActionName;
      public string ActionParameter;

      /// <summary>
      /// True when "client_" appears anywhere in the name, not only at its start.
      /// </summary>
      public Boolean IsClientAction
      { get { return ActionName.IndexOf("client_") > -1; } }

      public ImageDrawAction(string ActionName, string ActionParameter)
      {
          this.ActionName = ActionName;
          this.ActionParameter = ActionParameter;
      }

      public ImageDrawAction(string ActionText)
      {
          // Parts after the second '|' are ignored. Text without '|' leaves ActionParameter null.
          string[] ArrayText = ActionText.Split('|');
          ActionName = ArrayText[0];
          if(ArrayText.Length > 1)
            ActionParameter = ArrayText[1];
      }

      public override string ToString()
      {
          // A null parameter gives "name|", which parses back with an empty string rather than
          // null.
          return ActionName + "|" + ActionParameter;
      }
  }
}
