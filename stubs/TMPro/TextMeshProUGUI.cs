// Stand-in for the TextMesh Pro library (TMPro): UI text components that hold what is set on them; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private float m_fontSize = 36f;
        private Material m_instanceMaterial;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        // The font's shared material (the graphic's material); a text made in code gets one of its own.
        public Material fontSharedMaterial
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader.Find("TextMeshPro/Distance Field"));
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_instanceMaterial = null;
            }
        }

        // Reading it gives this text its own copy of the shared material (made once); setting it uses the given one.
        public Material fontMaterial
        {
            get
            {
                if (m_instanceMaterial == null)
                {
                    m_instanceMaterial = new Material(fontSharedMaterial);
                }
                return m_instanceMaterial;
            }
            set
            {
                m_instanceMaterial = value;
            }
        }
    }
}
