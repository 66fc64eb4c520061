// Stand-in for UnityStandardAssets.CinematicEffects.TonemappingColorGrading: the camera's colour
// grading effect. Nothing is rendered; the settings are kept. The settings are structs with public
// fields, so copies are independent (src keeps preview and cancel copies).
namespace UnityStandardAssets.CinematicEffects
{
    public class TonemappingColorGrading : UnityEngine.MonoBehaviour
    {
        public struct BasicsSettings
        {
            public float temperatureShift;
            public float value;
        }

        public struct ColorGradingSettings
        {
            public bool enabled;
            public BasicsSettings basics;

            public static ColorGradingSettings defaultSettings
            {
                get
                {
                    return new ColorGradingSettings
                    {
                        enabled = false,
                        basics = new BasicsSettings { temperatureShift = 0f, value = 1f }
                    };
                }
            }
        }

        private ColorGradingSettings m_ColorGrading = ColorGradingSettings.defaultSettings;

        public ColorGradingSettings colorGrading
        {
            get { return m_ColorGrading; }
            set { m_ColorGrading = value; }
        }
    }
}
