/*
 * Wraps a compiled pixel shader, loaded from a packed resource, as a WPF effect. Its Input sampler
 * (register 0) receives the pixels of the element the effect is applied to. The shader object is
 * static, so all instances share one.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace mivaVel.Effects
{
    public class CurvedEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(CurvedEffect), 0);
        static PixelShader m_shader = new PixelShader();

        static CurvedEffect()
        {
            //	Load the shader resource 
            
            try{
                // Any exception from creating the shader or setting its source is caught, so type
                // initialization does not fail.
                m_shader = new PixelShader();
                Uri uri = new Uri("/mivaVel;component/Resources/Shaders/Curver.ps", UriKind.Relative);
                m_shader.UriSource = uri;
            }
            catch(Exception){}
        }

        public CurvedEffect()
        {
            this.PixelShader = m_shader;
            // Pushes the current Input value to the shader so the sampler is bound from the start.
            UpdateShaderValue(InputProperty);            
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }
    
    }
}
