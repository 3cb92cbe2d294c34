using System;
using System.Drawing;

namespace BraroRen.TypograFixImpl
{
    public static class FlowBasedRenderer
    {
        public static Bitmap Crop(Bitmap bitmap, bool margin = false)
        {
            throw new NotImplementedException();
        }
    }
}
