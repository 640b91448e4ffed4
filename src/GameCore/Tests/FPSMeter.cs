/*
 * Shows a frames-per-second reading on an NGUI label, refreshed every updateInterval seconds.
 */
using UnityEngine;

namespace GameCore.Tests
{
    public class FPSMeter : MonoBehaviour
    {
        public float updateInterval = 0.5F;
        private float accum;
        private int frames;
        private static FPSMeter instance;
        private float timeleft;
        public UILabel label;

        private void Awake()
        {

        }

        // Use this for initialization
        private void Start()
        {
            timeleft = updateInterval;
            instance = this;
        }

        // Update is called once per frame
        private void Update()
        {
            timeleft -= Time.deltaTime;
            // Adds this frame's rate scaled by timeScale, and the shown value is the mean of
            // these. For example, 30 frames of 1/60 s at timeScale 1 give 1800 / 30 = 60.00.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            // Interval ended - update GUI text and start new interval
            if (timeleft <= 0.0)
            {
                var fps = accum / frames;
                label.text = string.Format("FPS: {0:F2}", fps);
                timeleft = updateInterval;
                accum = 0.0F;
                frames = 0;
            }
        }
    }
}
