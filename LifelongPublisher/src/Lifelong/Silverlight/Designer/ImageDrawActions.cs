/*
 * Keeps an ordered list of image draw actions with a name index for lookups. Actions are joined
 * with '@' into one string; ToServerString drops those whose names mark them as client actions.
 * For example, "crop|10@client_zoom|2" parses into two actions, ToString returns the same text,
 * and ToServerString returns "crop|10".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text; 


namespace Lifelong.Silverlight.Designer
{
  public class ImageDrawActions : List<ImageDrawAction>
  {
      /// <summary>
      /// Maps each name to one action, the last one registered; the list itself may still hold
      /// several actions with that name.
      /// </summary>
      private Dictionary<string, ImageDrawAction> _imageDrawActionDictionary = new Dictionary<string, ImageDrawAction>();

      public ImageDrawActions(string ActionText)
      {
          FromString(ActionText);
      }

      public ImageDrawActions()
      {
      }

      /// <summary>
      /// Always appends. A repeated name leaves both actions in the list and in the output strings,
      /// while lookups return the newer one.
      /// </summary>
      public void AddAction(ImageDrawAction Action)
      {
          this.Add(Action);
          _imageDrawActionDictionary[Action.ActionName] = Action;
      }

      /// <summary>
      /// When the name already exists, the existing action is kept as it is and Value is not
      /// applied.
      /// </summary>
      public void AddAction(string ActionName, string Value)
      {
          ImageDrawAction Action = GetFromName(ActionName);
          if(Action == null)
          {
              Action = new ImageDrawAction(ActionName,Value);
              this.Add(Action);
          }

          _imageDrawActionDictionary[ActionName] = Action;
      }

      public void RemoveAction(string Name)
      {
          // Removes the action the index points to. Older actions with the same name stay in the
          // list but can no longer be found by name.
          ImageDrawAction Action = GetFromName(Name);
          if (Action != null)
          {
              _imageDrawActionDictionary.Remove(Name);
              this.Remove(Action);
          }
      }

      public ImageDrawAction GetFromName(string ActionName)
      {
          if (_imageDrawActionDictionary.ContainsKey(ActionName))
          {
              return _imageDrawActionDictionary[ActionName];
          }

          return null;
      }

      /// <summary>
      /// Null or empty text adds nothing. Each '@'-separated piece becomes one action through
      /// AddAction, so repeated names behave as described there.
      /// </summary>
      public void FromString(string ActionText)
      {
          if (!string.IsNullOrEmpty(ActionText))
          {
              string[] ArrayText = ActionText.Split('@');
              foreach (string Text in ArrayText)
              {
                  ImageDrawAction Action = new ImageDrawAction(Text);
                  AddAction(Action);
              }
          }
      }
 
      public override string ToString()
      {
          StringBuilder sb = new StringBuilder();

          foreach (ImageDrawAction Action in this)
          {
              if (sb.Length > 0)
              {
                  sb.Append("@");
              }
              // Appends the action's "name|parameter" text.
              sb.Append(Action);
          }

          return sb.ToString();
      }

      public string ToServerString()
      {
          StringBuilder sb = new StringBuilder();

          foreach (ImageDrawAction Action in this)
          {
              if (!Action.IsClientAction)
              {
                  if (sb.Length > 0)
                  {
                      sb.Append("@");
                  }
                  sb.Append(Action);
              }
          }

          return sb.ToString();
      }
  }
}
