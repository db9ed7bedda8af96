/*
 * Packs image and feed settings into one 32-bit word, laid out like a plain unsigned integer when
 * marshalled to native code. Each getter masks its bit field and divides by the field's lowest
 * bit. Each setter multiplies the value up to that bit and ORs it in.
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
      /// Holds every flag, and the properties are views over it. Assigning this field directly is
      /// the only way shown to clear bits.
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
            // Setters only OR bits in, so writing 0 leaves a set flag set. A value wider than its
            // field spills into the next one: BGR = 2 sets the BottomUp bit.
            bitvector1 = ((value * 0x01) | bitvector1);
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
            bitvector1 = ((value * 0x02) | bitvector1);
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
            bitvector1 = ((value * 0x04) | bitvector1);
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
            bitvector1 = ((value * 0x08) | bitvector1);
         }
      }

      public UInt32 Side
      {
         get
         {
            // Two-bit field in bits 4–5, so it holds values 0–3. A value of 4 becomes 0x40 and
            // sets UserBackground instead.
            return ((bitvector1 & 0x30) / 0x10);
         }
         set
         {
            bitvector1 = ((value * 0x10) | bitvector1);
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
            bitvector1 = ((value * 0x40) | bitvector1);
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
            bitvector1 = ((value * 0x80) | bitvector1);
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
            bitvector1 = ((value * 0x100) | bitvector1);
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
            bitvector1 = ((value * 0x200) | bitvector1);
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
            bitvector1 = ((value * 0x1000) | bitvector1);
         }
      }

      #endregion Property
   }
} // namespace S602
