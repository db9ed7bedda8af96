/*
 * Packs three advanced scan options into one 32-bit word, using the same mask-and-divide getters
 * and mask-and-replace setters as the other flag structs.
 */
using System.Runtime.InteropServices;
using System;

namespace ZenlaVio.S602
{
   [StructLayout(LayoutKind.Sequential)]
   public struct MultiStreamScanAdvancedFlag
   {
      #region Field

      public UInt32 bitvector1;

      #endregion Field

      #region Property

      public UInt32 MultiExposure
      {
         get
         {
            return (bitvector1 & 0x01);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x01u) | ((value * 0x01) & 0x01));
         }
      }

      public UInt32 FrameTypeOfLens
      {
         get
         {
            // Four-bit field in bits 1–4, holding 0–15. With all four bits set, 0x1E / 0x02 = 15.
            return ((bitvector1 & 0x1E) / 0x02);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x1Eu) | ((value * 0x02) & 0x1E));
         }
      }

      public UInt32 OverView
      {
         get
         {
            return ((bitvector1 & 0x20) / 0x20);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x20u) | ((value * 0x20) & 0x20));
         }
      }

      #endregion Property
   }
} // namespace S602
