using System;
using System.Runtime.InteropServices;

namespace MiteVo.DRABETRO.DriverClient.Tools
{
    /// <summary>
    /// Parameters of an alpha blend: SourceConstantAlpha 0 draws nothing, 255 is opaque.
    /// </summary>
    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    public enum TernaryRasterOperations : uint
    {
        SRCCOPY = 0x00CC0020
    }

    /// <summary>
    /// GDI calls of the device for copying and blending between device contexts.
    /// </summary>
    public static class GraphicsAPI
    {
        [DllImport("coredll.dll")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int widthDest, int heightDest,
            IntPtr hdcSrc, int xSrc, int ySrc, int widthSrc, int heightSrc, BlendFunction blendFunction);

        [DllImport("coredll.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height,
            IntPtr hdcSrc, int xSrc, int ySrc, TernaryRasterOperations rop);
    }
}
