/*
 * Bundles one ReturnCode with the Bitmap it refers to.
 */
using System.Drawing;

namespace ZenlaVio.A6
{
    class A6ScanResult
    {
        public ReturnCode Status;
        public Bitmap Image;
    }
}
