namespace DrawingControl
{
    /// <summary>
    /// What dragging a handle does to its shape.
    /// </summary>
    public enum PointExtendType
    {
        Move,
        Rotate,
        Resize,
        ResizeTopLeft,
        ResizeTopRight,
        ResizeBottomLeft,
        ResizeBottomRight,
        ResizeLeft,
        ResizeRight,
        ResizeTop,
        ResizeBottom
    }
}
