/*
 * Packs image and feed settings into one 32-bit word, laid out like a plain unsigned integer when
 * marshalled to native code. Each getter masks its bit field and divides by the field's lowest
 * bit. Each setter multiplies the value up to that bit and replaces the field's bits with it.
 */
using System.Runtime.InteropServices;
using System;

namespace ZenlaVio.S602
{
   [StructLayout(LayoutKind.Sequential)]
   public struct MultiStreamSettingFlag
   {
      #region Field

      /// <summary>
      /// Holds every flag, and the properties are views over it.
      /// </summary>
      public UInt32 bitvector1;

      #endregion Field

      #region Property

      public UInt32 BGR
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

      public UInt32 BottomUp
      {
         get
         {
            return ((bitvector1 & 0x02) / 0x02);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x02u) | ((value * 0x02) & 0x02));
         }
      }

      public UInt32 FlipFlop
      {
         get
         {
            return ((bitvector1 & 0x04) / 0x04);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x04u) | ((value * 0x04) & 0x04));
         }
      }

      public UInt32 Mirror
      {
         get
         {
            return ((bitvector1 & 0x08) / 0x08);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x08u) | ((value * 0x08) & 0x08));
         }
      }

      public UInt32 Side
      {
         get
         {
            // Two-bit field in bits 4–5, so it holds values 0–3.
            return ((bitvector1 & 0x30) / 0x10);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x30u) | ((value * 0x10) & 0x30));
         }
      }

      public UInt32 UserBackground
      {
         get
         {
            return ((bitvector1 & 0x40) / 0x40);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x40u) | ((value * 0x40) & 0x40));
         }
      }

      public UInt32 AutoCrop
      {
         get
         {
            return ((bitvector1 & 0x80) / 0x80);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x80u) | ((value * 0x80) & 0x80));
         }
      }

      public UInt32 AutoDeskew
      {
         get
         {
            return ((bitvector1 & 0x100) / 0x100);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x100u) | ((value * 0x100) & 0x100));
         }
      }

      public UInt32 MultiColorDropout
      {
         get
         {
            // Three-bit field in bits 9–11, so 0x600 reads back as 3.
            return ((bitvector1 & 0xE00) / 0x200);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0xE00u) | ((value * 0x200) & 0xE00));
         }
      }

      public UInt32 EnableRGB
      {
         get
         {
            // Three bits, 12–14, holding 0–7. This is the highest field here, and bits from 0x8000
            // up are never read.
            return ((bitvector1 & 0x7000) / 0x1000);
         }
         set
         {
            bitvector1 = ((bitvector1 & ~0x7000u) | ((value * 0x1000) & 0x7000));
         }
      }

      #endregion Property
   }
} // namespace S602
