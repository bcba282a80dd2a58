// Stand-in for the grayscale shader effect library (GrayscaleEffect.GrayscaleEffect): a WPF ShaderEffect whose pixel
// shader sets each pixel's red, green and blue to its luminance (0.299 R + 0.587 G + 0.114 B) and keeps its alpha.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace GrayscaleEffect
{
    public class GrayscaleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GrayscaleEffect), 0);

        public GrayscaleEffect()
        {
            PixelShader = CreateShader();
            UpdateShaderValue(InputProperty);
        }

        /// <summary>
        /// The element's own image, which WPF supplies when the effect is set on it.
        /// </summary>
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// The pixel shader as Direct3D 9 shader model 2.0 tokens, written out from this assembly listing:
        /// <code>
        /// ps_2_0
        /// def c0, 0.299, 0.587, 0.114, 0
        /// dcl t0.xy
        /// dcl_2d s0
        /// texld r0, t0, s0
        /// dp3 r1.x, r0, c0
        /// mov r0.xyz, r1.x
        /// mov oC0, r0
        /// </code>
        /// </summary>
        private static PixelShader CreateShader()
        {
            uint[] tokens =
            {
                0xFFFF0200,                                                     // ps_2_0
                0x05000051, 0xA00F0000, Float(0.299f), Float(0.587f), Float(0.114f), Float(0f), // def c0, ...
                0x0200001F, 0x80000000, 0xB0030000,                             // dcl t0.xy
                0x0200001F, 0x90000000, 0xA00F0800,                             // dcl_2d s0
                0x03000042, 0x800F0000, 0xB0E40000, 0xA0E40800,                 // texld r0, t0, s0
                0x03000008, 0x80010001, 0x80E40000, 0xA0E40000,                 // dp3 r1.x, r0, c0
                0x02000001, 0x80070000, 0x80000001,                             // mov r0.xyz, r1.x
                0x02000001, 0x800F0800, 0x80E40000,                             // mov oC0, r0
                0x0000FFFF                                                      // end
            };
            var bytes = new byte[tokens.Length * sizeof(uint)];
            Buffer.BlockCopy(tokens, 0, bytes, 0, bytes.Length);

            var shader = new PixelShader();
            shader.SetStreamSource(new MemoryStream(bytes));
            return shader;
        }

        private static uint Float(float value)
        {
            return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
        }
    }
}
