using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    public class LoadingForm : MonoBehaviour
    {
        [SerializeField] private Text m_DescriptionText = null;

        [SerializeField] private Slider m_ProgressSlider = null;
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// Slider clamps progress to its configured min/max range.
        /// </summary>
        public void SetProgress(float progress, string description)
        {
            m_ProgressSlider.value = progress;
            m_DescriptionText.text = description;
        }
    }
}
