namespace SelleVel
{
    /// <summary>
    /// A shape's width and height in points. Two sizes are equal when both values are equal, which
    /// is how a resized chart is found.
    /// </summary>
    public class FloatSize
    {
        #region Private Members
        private float m_width;
        private float m_height;
        #endregion

        #region Constructor
        public FloatSize(float width, float height)
        {
            m_width = width;
            m_height = height;
        }
        #endregion

        #region Equals
        public override bool Equals(object obj)
        {
            FloatSize size = obj as FloatSize;
            return size != null && size.m_width == m_width && size.m_height == m_height;
        }

        public override int GetHashCode()
        {
            return m_width.GetHashCode() ^ m_height.GetHashCode();
        }
        #endregion
    }
}
