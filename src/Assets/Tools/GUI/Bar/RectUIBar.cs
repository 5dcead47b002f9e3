/*
 * Shows a value as a horizontal fill by moving a RectTransform's right anchor. Every setter of
 * Min, Max or Value redraws at once.
 */
using UnityEngine;

namespace Assets.Tools.GUI.Bar
{
    public class RectUIBar : UIBar
    {
        public override float Min { get => _min; set { this._min = value; UpdateView(); } }
        public override float Max { get => _max; set { this._max = value; UpdateView(); } }
        public override float Value { get => _value; set { this._value = value; UpdateView(); } }
        /// <summary>
        /// Ratio maps Value to the 0..1 range and back; setting 0.5 with Min 0 and Max 10 gives
        /// Value 5.
        /// </summary>
        public float Ratio { get => (this.Value - this.Min) / (this.Max - this.Min); set => this.Value = this.Min + (this.Max - this.Min) * value; }
        [SerializeField]
        private RectTransform _rect;
        [SerializeField]
        private float _min = 0f;
        [SerializeField]
        private float _max = 1f;
        [SerializeField]
        private float _value = .5f;
        private void UpdateView()
        {
            if (this._rect == null)
            {
                return;
            }
            // An empty or inverted range draws the bar full rather than dividing by a zero or
            // negative span.
            if (this.Max <= this.Min)
            {
                this._rect.anchorMax = new Vector2(1, this._rect.anchorMax.y);
            }
            else
            {
                // With Min 0, Max 10 and Value 2.5, anchor x becomes 0.25; the y anchor is kept as
                // it was.
                this._rect.anchorMax = new Vector2((this.Value - this.Min) / (this.Max - this.Min), this._rect.anchorMax.y);
            }
        }
    }
}
