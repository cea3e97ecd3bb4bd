namespace Brivizo
{
    using System;

    /// <summary>
    /// Defines the info output for GL_KHR_debug and GL_ARB_debug_output.
    /// </summary>
    public class OpenGLDebugOptions
    {
        /// <summary>
        /// Whether to enable debug output.
        /// </summary>
        public bool Debug { get; set; }

        /// <summary>
        /// Defines the debug object's debug frequency.
        /// </summary>
        public OpenGLDebugFrequency Frequency { get; set; }

        /// <summary>
        /// Defines the debug object's update interval.
        /// </summary>
        public TimeSpan Interval { get; set; }
    }
}
