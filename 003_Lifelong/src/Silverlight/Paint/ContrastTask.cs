namespace Silverlight.Paint
{
    /// <summary>
    /// This is not an override of the base ApplyEffect; it takes a WriteableBitmap by reference.
    /// </summary>
    public class ContrastTask : EffectTask
    {
        public void ApplyEffect(double value, ref System.Windows.Media.Imaging.WriteableBitmap CurrentImage)
        {

        }
    }
}
