/*
 * Wraps a drop-shadow bitmap effect and converts it to and from pipe-separated text of eight
 * numbers, colour channels first. The string constructor rebuilds an effect from that text, and
 * ToString writes it back in the same order.
 */
using System;
using System.Windows.Media.Effects;
using System.Windows.Media;
using Lifelong.BusinessTier;

namespace Lifelong.Silverlight.PaintTasks
{
    public class DropShaddowTask
    {
        public DropShadowBitmapEffect DropShadowEffect;
        public DropShaddowTask()
        {
            DropShadowEffect = new DropShadowBitmapEffect();
        }
        /// <summary>
        /// Any parse failure, such as fewer than seven fields or a non-numeric value, is swallowed.
        /// The effect is created first, so afterwards it is never null and keeps whichever fields
        /// were set before the failure.
        /// </summary>
        public DropShaddowTask(string SerializedEffect)
        {
            try
            {
                //A|R|G|B|Softness|Opacity|ShadowDepth|Direction
                DropShadowEffect = new DropShadowBitmapEffect();
                //split values of the serialized string using the character '|'
                String [] splitValues = SerializedEffect.Split('|');
                 // build the shadow color from the serialized string
                 DropShadowEffect.Color = Color.FromArgb((byte)int.Parse(splitValues[0]), 
                                                (byte)int.Parse(splitValues[1]), 
                                                (byte)int.Parse(splitValues[2]),
                                                (byte)int.Parse(splitValues[3]));
                // get the other values
                DropShadowEffect.Softness = Double.Parse(splitValues[4]);
                // Double.Parse uses the current culture, as ToString does, so the text round-trips
                // only under the same decimal separator.
                DropShadowEffect.Opacity = Double.Parse(splitValues[5]);
                DropShadowEffect.ShadowDepth = Double.Parse(splitValues[6]);

                // Direction is optional; without it the effect keeps its default direction.
                if (splitValues.Length > 7)
                {
                    DropShadowEffect.Direction = Double.Parse(splitValues[7]);
                }
                // A ninth field, if present, overrides the Softness read from the fifth.
                if (splitValues.Length > 8)
                {
                    DropShadowEffect.Softness = Double.Parse(splitValues[8]);
                }
            }
            catch (Exception)
            {

            }
        }
        public DropShaddowTask(DropShadowBitmapEffect DropShadowEffect)
        {
            this.DropShadowEffect = DropShadowEffect;
        }
        /// <summary>
        /// Writes the eight fields in the order the string constructor reads them; a null effect
        /// gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (DropShadowEffect == null)
                return string.Empty;

            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}",DropShadowEffect.Color.A, DropShadowEffect.Color.R, DropShadowEffect.Color.G, DropShadowEffect.Color.B,DropShadowEffect.Softness,DropShadowEffect.Opacity,DropShadowEffect.ShadowDepth,DropShadowEffect.Direction);
        }
    }
}
