namespace RENVETEC {
    /// <summary>
    /// Option for rendering side
    /// </summary>
    public enum RENVETECRenderSidesOptions
    {
        /// <summary>
        /// Which faces of the generated surface are rendered.
        /// </summary>
        OUTSIDE_ONLY, OUTSIDE_AND_INSIDE, INSIDE_ONLY
    }
}
