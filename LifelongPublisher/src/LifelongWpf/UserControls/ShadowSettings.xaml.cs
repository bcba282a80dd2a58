/*
 * Dialog that edits the customer's drop shadow: softness, opacity and depth. The setting is stored
 * as a string in CurrentCustomer.ShadowSetting and parsed by DropShaddowTask. Each slider change
 * re-parses that string, overrides the three values and applies the effect to the preview text.
 * Save rounds the values, writes the task's string back and saves the customer. Reset writes a
 * fixed string and reloads the sliders from it.
 */
using Lifelong.Silverlight.PaintTasks;
using Lifelong.Silverlight.UI;
using Lifelong.Silverlight.Designer;
using System;
using System.Windows;

namespace LifelongWpf.UserControls
{
    /// <summary>
    /// Interaction logic for ShadowSettings.xaml
    /// </summary>
    public partial class ShadowSettings : Window
    {
        #region Constructors

        public ShadowSettings()
        {
            this.InitializeComponent();
            // Depth is limited to 1–15 before the stored value is loaded. WPF coerces a Slider's
            // Value into its range, so a stored depth outside these bounds shows clamped.
            this.ShadowSlider.Minimum = 1;
            this.ShadowSlider.Maximum = 15;
            this.InitializeShadow();
        }
        #endregion

        #region Private Methods

        private void InitializeShadow()
        {
            // Slider ValueChanged can fire while the XAML is still loading, before the preview
            // element has been assigned.
            if (shadowPreviewText != null)
            {
                DropShaddowTask dropShadow = new DropShaddowTask(UIHelper.CurrentCustomer.ShadowSetting);
                // Setting each slider raises ValueChanged, so ApplyShadow runs after each of these
                // assignments.
                this.SoftnessSlider.Value = dropShadow.DropShadowEffect.Softness;
                this.OpacitySlider.Value = dropShadow.DropShadowEffect.Opacity;
                this.ShadowSlider.Value = dropShadow.DropShadowEffect.ShadowDepth;

                TextCanvasItemControl.SetShadow(shadowPreviewText, dropShadow.DropShadowEffect);
            }
        }

        private void ApplyShadow()
        {
            if (shadowPreviewText != null)
            {
                // The parts of the setting that are not on sliders always come from the stored
                // string. The preview never changes the stored setting before Save.
                DropShaddowTask dropShadow = new DropShaddowTask(UIHelper.CurrentCustomer.ShadowSetting);
                dropShadow.DropShadowEffect.Softness = this.SoftnessSlider.Value;
                dropShadow.DropShadowEffect.Opacity = this.OpacitySlider.Value;
                dropShadow.DropShadowEffect.ShadowDepth = this.ShadowSlider.Value;

                if (shadowPreviewText != null)
                {
                    TextCanvasItemControl.SetShadow(shadowPreviewText, dropShadow.DropShadowEffect);
                }
            }
        }

        #endregion

        #region Events

        private void ShadowSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.ApplyShadow();
        }

        private void SoftnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.ApplyShadow();
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.ApplyShadow();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DropShaddowTask dropShadow = new DropShaddowTask(UIHelper.CurrentCustomer.ShadowSetting);
            // Values are rounded to three decimals before being stored, so 0.4567891 becomes
            // 0.457.
            dropShadow.DropShadowEffect.Softness = Math.Round(this.SoftnessSlider.Value, 3);
            dropShadow.DropShadowEffect.Opacity = Math.Round(this.OpacitySlider.Value, 3);
            dropShadow.DropShadowEffect.ShadowDepth = Math.Round(this.ShadowSlider.Value, 3);

            // The customer is only updated and saved when the string is not empty, and the dialog
            // closes either way.
            if (!string.IsNullOrEmpty(dropShadow.ToString()))
            {
                UIHelper.CurrentCustomer.ShadowSetting = dropShadow.ToString();
                UIHelper.CurrentCustomer.Save();
            }
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Reset changes the setting in memory only. It reaches storage through Save, and
            // Cancel after Reset leaves the reset string unsaved on the customer object.
            UIHelper.CurrentCustomer.ShadowSetting = "255|0|0|0|0.2|0.5|3|315";
            this.InitializeShadow();
        }
        #endregion
    }
}
