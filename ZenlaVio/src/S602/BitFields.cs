/*
 * Defines 32-bit flag and capability words as structs that each hold one UInt32, laid out
 * sequentially so each marshals as a single 4-byte value. Every property reads its field by
 * masking bitvector1 and shifting down. It writes by clearing the field's bits and ORing in the
 * value shifted up and masked, so other fields keep their bits and value bits that don't fit are
 * dropped. The same flag name sits at different bit positions in different structs, so a word must
 * be read through the struct it came in. As structs, they are copied on assignment, and setting a
 * property on a copy leaves the original word unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ZenlaVio.S602
{
    /// <summary>
    /// Three one-bit fields in bits 0 to 2; bits 3 to 31 are never touched by these setters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceRequest
    {
        /// <summary>
        /// The raw word; the properties are views over it, so it can also be set whole. For
        /// example, 0x5 reads as Lamp 1, Module 0, Paper 1.
        /// </summary>
        public UInt32 bitvector1;

        /// <summary>
        /// 燈管狀態
        /// </summary>
        public UInt32 Lamp
        {
            get { return bitvector1 & 0x00000001; }
            // The u suffix keeps ~mask a uint. Written as ~0x00000001, it would be the int -2, the
            // expression would widen to long and no longer assign to bitvector1. Only bit 0 of
            // value is kept, so setting Lamp to 2 stores 0.
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }

        /// <summary>
        /// 模式
        /// </summary>
        public UInt32 Module
        {
            // Bit 1: word 0x6 gives (0x6 & 0x2) >> 1 = 1.
            get { return (bitvector1 & 0x00000002) >> 1; }
            // value is shifted into bit 1 before masking, so 1 sets 0x2, and 3 also sets only 0x2.
            set { bitvector1 = (bitvector1 & ~0x00000002u) | ((value << 1) & 0x00000002); }
        }
        /// <summary>
        /// 進紙匣狀態
        /// </summary>
        public UInt32 Paper
        {
            // Bit 2: word 0x6 gives (0x6 & 0x4) >> 2 = 1.
            get { return (bitvector1 & 0x00000004) >> 2; }
            set { bitvector1 = (bitvector1 & ~0x00000004u) | ((value << 2) & 0x00000004); }
        }
    }

    /// <summary>
    /// Bit layout, low to high: one-bit flags in bits 0 to 12, the 3-bit DuplexOutput in 13 to 15,
    /// one-bit flags in 16 to 24, the 3-bit MultiColorDropout in 25 to 27, ScanIR and AdfOverScan
    /// in 28 and 29, and the 2-bit MaterialType in 30 and 31. So all 32 bits are assigned, and a
    /// new field can only reuse one of these.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ScanFlag
    {
        public UInt32 bitvector1;

        /// <summary>
        /// BGR=1 / RGB=0
        /// </summary>
        public UInt32 BGR
        {
            // Bit 0: word 0x1 reads BGR 1, word 0x0 reads 0.
            get { return bitvector1 & 0x00000001; }
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }
        /// <summary>
        /// SkipDefaultMap=1 / UseDefaultMap=0
        /// </summary>
        public UInt32 SkipDefaultMap
        {
            get { return (bitvector1 & 0x00000002) >> 1; }
            set { bitvector1 = (bitvector1 & ~0x00000002u) | ((value << 1) & 0x00000002); }
        }
        /// <summary>
        /// BottomUp=1 / TopDown=0
        /// </summary>
        public UInt32 BottomUp
        {
            get { return (bitvector1 & 0x00000004) >> 2; }
            // Bit 2; setting it leaves BGR and SkipDefaultMap in bits 0 and 1 as they were.
            set { bitvector1 = (bitvector1 & ~0x00000004u) | ((value << 2) & 0x00000004); }
        }
        /// <summary>
        /// LSBAligned=1 / MSBAligned=0
        /// </summary>
        public UInt32 LSBAligned
        {
            get { return (bitvector1 & 0x00000008) >> 3; }
            set { bitvector1 = (bitvector1 & ~0x00000008u) | ((value << 3) & 0x00000008); }
        }
        /// <summary>
        /// EjectPaper=1 / NoEjectPaper=0
        /// </summary>
        public UInt32 EjectPaper
        {
            get { return (bitvector1 & 0x00000010) >> 4; }
            // Bit 4. Setting EjectPaper does not change BackwardScan in bit 8 or
            // EjectPaperDirection in bit 21, which the doc comment below ties to it, so each has
            // to be set on its own.
            set { bitvector1 = (bitvector1 & ~0x00000010u) | ((value << 4) & 0x00000010); }
        }
        /// <summary>
        /// EjectAllPaper=1 / EjectAfterScanOneCount=0
        /// </summary>
        public UInt32 EjectAllPaper
        {
            get { return (bitvector1 & 0x00000020) >> 5; }
            set { bitvector1 = (bitvector1 & ~0x00000020u) | ((value << 5) & 0x00000020); }
        }
        /// <summary>
        /// ReturnModule=1 / NoReturnModule=0
        /// </summary>
        public UInt32 ReturnModule
        {
            get { return (bitvector1 & 0x00000040) >> 6; }
            set { bitvector1 = (bitvector1 & ~0x00000040u) | ((value << 6) & 0x00000040); }
        }
        /// <summary>
        /// ContinuousScan=1 / StopButtonScan=0
        /// </summary>
        public UInt32 ContinuousScan
        {
            get { return (bitvector1 & 0x00000080) >> 7; }
            // Bit 7: word 0x80 gives ContinuousScan 1.
            set { bitvector1 = (bitvector1 & ~0x00000080u) | ((value << 7) & 0x00000080); }
        }
        /// <summary>
        /// BackwardScan=1 / ForwardScan=0
        /// </summary>
        public UInt32 BackwardScan
        {
            get { return (bitvector1 & 0x00000100) >> 8; }
            // Bit 8: value 1 << 8 is 0x100.
            set { bitvector1 = (bitvector1 & ~0x00000100u) | ((value << 8) & 0x00000100); }
        }
        /// <summary>
        /// CheckCalibration=1 / NoCheckCalibration=0
        /// </summary>
        public UInt32 CheckCalibration
        {
            get { return (bitvector1 & 0x00000200) >> 9; }
            // Bit 9: value 1 << 9 is 0x200.
            set { bitvector1 = (bitvector1 & ~0x00000200u) | ((value << 9) & 0x00000200); }
        }
        /// <summary>
        /// NoAverage=1 / UseAverage=0
        /// </summary>
        public UInt32 NoAverage
        {
            get { return (bitvector1 & 0x00000400) >> 10; }
            set { bitvector1 = (bitvector1 & ~0x00000400u) | ((value << 10) & 0x00000400); }
        }
        /// <summary>
        /// Mirror=1 / Normal=0
        /// </summary>
        public UInt32 Mirror
        {
            get { return (bitvector1 & 0x00000800) >> 11; }
            // Bit 11: word 0x800 gives Mirror 1.
            set { bitvector1 = (bitvector1 & ~0x00000800u) | ((value << 11) & 0x00000800); }
        }
        /// <summary>
        /// ManualFeed=1 / AutoFeed=0
        /// </summary>
        public UInt32 ManualFeed
        {
            get { return (bitvector1 & 0x00001000) >> 12; }
            // Bit 12: value 1 << 12 is 0x1000.
            set { bitvector1 = (bitvector1 & ~0x00001000u) | ((value << 12) & 0x00001000); }
        }
        /// <summary>
        /// Double size of image when duplex output.
        /// </summary>
        public UInt32 DuplexOutput
        {
            // A three-bit field, values 0 to 7: word 0x6000 gives 0x6000 >> 13 = 3.
            get { return (bitvector1 & 0x0000E000) >> 13; }
            // Values above 7 wrap to their low three bits. 9 << 13 is 0x12000, and masking with
            // 0xE000 keeps 0x2000, which reads back as 1, while bit 16 (NotifyPaperOut) is left
            // alone.
            set { bitvector1 = (bitvector1 & ~0x0000E000u) | ((value << 13) & 0x0000E000); }
        }
        /// <summary>
        /// NotifyPaperOut=1 / NotNotifyPaperOut=0
        /// </summary>
        public UInt32 NotifyPaperOut
        {
            get { return (bitvector1 & 0x00010000) >> 16; }
            // Bit 16, the first bit above DuplexOutput.
            set { bitvector1 = (bitvector1 & ~0x00010000u) | ((value << 16) & 0x00010000); }
        }
        /// <summary>
        /// Prefetch=1 / NoPrefetch=0
        /// </summary>
        public UInt32 Prefetch
        {
            get { return (bitvector1 & 0x00020000) >> 17; }
            set { bitvector1 = (bitvector1 & ~0x00020000u) | ((value << 17) & 0x00020000); }
        }
        /// <summary>
        /// Duplex output in same image.
        /// </summary>
        public UInt32 DuplexOutSame
        {
            get { return (bitvector1 & 0x00040000) >> 18; }
            // Bit 18: value 1 << 18 is 0x40000.
            set { bitvector1 = (bitvector1 & ~0x00040000u) | ((value << 18) & 0x00040000); }
        }
        /// <summary>
        /// DelayPrefetch=1 / NoDelayPrefetch=0
        /// </summary>
        public UInt32 DelayPrefetch
        {
            get { return (bitvector1 & 0x00080000) >> 19; }
            set { bitvector1 = (bitvector1 & ~0x00080000u) | ((value << 19) & 0x00080000); }
        }
        /// <summary>
        /// UserBackground=1 / WhiteBackground=0
        /// </summary>
        public UInt32 UserBackground
        {
            get { return (bitvector1 & 0x00100000) >> 20; }
            // Bit 20: value 1 << 20 is 0x100000.
            set { bitvector1 = (bitvector1 & ~0x00100000u) | ((value << 20) & 0x00100000); }
        }
        /// <summary>
        /// Eject paper direction. with EjectPaper and BackwardScan flag on.
        /// EjectPaperDirection = 1 -> Forward eject paper
        /// EjectPaperDirection = 0 -> Backward eject paper
        /// </summary>
        public UInt32 EjectPaperDirection
        {
            get { return (bitvector1 & 0x00200000) >> 21; }
            // Bit 21: value 1 << 21 is 0x200000.
            set { bitvector1 = (bitvector1 & ~0x00200000u) | ((value << 21) & 0x00200000); }
        }
        /// <summary>
        /// Display scan count.
        /// </summary>
        public UInt32 ScanCount
        {
            get { return (bitvector1 & 0x00400000) >> 22; }
            set { bitvector1 = (bitvector1 & ~0x00400000u) | ((value << 22) & 0x00400000); }
        }
        /// <summary>
        /// Enhance edge color
        /// </summary>
        public UInt32 EnhanceEdgeColor
        {
            get { return (bitvector1 & 0x00800000) >> 23; }
            // Bit 23: value 1 << 23 is 0x800000.
            set { bitvector1 = (bitvector1 & ~0x00800000u) | ((value << 23) & 0x00800000); }
        }
        /// <summary>
        /// Multi-feed detection.
        /// </summary>
        public UInt32 MultiFeed
        {
            get { return (bitvector1 & 0x01000000) >> 24; }
            // Bit 24, just below the MultiColorDropout field.
            set { bitvector1 = (bitvector1 & ~0x01000000u) | ((value << 24) & 0x01000000); }
        }
        /// <summary>
        /// Multi-color dropout mode.
        /// </summary>
        public UInt32 MultiColorDropout
        {
            // Bits 25 to 27, values 0 to 7: word 0x0A000000 gives 5.
            get { return (bitvector1 & 0x0E000000) >> 25; }
            // Storing 5 gives 5 << 25 = 0x0A000000; storing 8 keeps nothing, since 8 << 25 lands
            // on bit 28 and the mask drops it, so ScanIR is not set.
            set { bitvector1 = (bitvector1 & ~0x0E000000u) | ((value << 25) & 0x0E000000); }
        }
        /// <summary>
        /// Scan IR channel.
        /// </summary>
        public UInt32 ScanIR
        {
            // ScanIR is bit 28 here but bit 4 in ImageFlag, so the two words can't be tested with
            // one mask.
            get { return (bitvector1 & 0x10000000) >> 28; }
            set { bitvector1 = (bitvector1 & ~0x10000000u) | ((value << 28) & 0x10000000); }
        }
        /// <summary>
        /// ShowOverScan = 1 / Normal = 0
        /// </summary>
        public UInt32 AdfOverScan
        {
            get { return (bitvector1 & 0x20000000) >> 29; }
            // Bit 29: value 1 << 29 is 0x20000000.
            set { bitvector1 = (bitvector1 & ~0x20000000u) | ((value << 29) & 0x20000000); }
        }
        /// <summary>
        /// Material type. Normal(A4, Letter) or Special(Check, ID card)
        /// </summary>
        public UInt32 MaterialType
        {
            // bitvector1 is unsigned, so >> 30 shifts in zeros and the result is 0 to 3: word
            // 0x80000000 gives 2.
            get { return (bitvector1 & 0xC0000000) >> 30; }
            // value << 30 loses all but value's two low bits: 6 stores 0x80000000, which reads
            // back as 2.
            set { bitvector1 = (bitvector1 & ~0xC0000000u) | ((value << 30) & 0xC0000000); }
        }
    }

    #region 保留

    /// <summary>
    /// Uses bits 0 to 5: MultiExposure in bit 0, the four-bit FrameTypeOfLens in bits 1 to 4, and
    /// OverView in bit 5; higher bits are left alone.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ScanAdvancedFlag
    {
        public UInt32 bitvector1;

        /// <summary>
        /// Multi-exposure under infrared.
        /// </summary>
        public UInt32 MultiExposure
        {
            get { return bitvector1 & 0x00000001; }
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }
        /// <summary>
        /// Frame-type of lens.
        /// </summary>
        public UInt32 FrameTypeOfLens
        {
            // Four bits, values 0 to 15: word 0x18 gives 0x18 >> 1 = 12.
            get { return (bitvector1 & 0x0000001E) >> 1; }
            // 12 stores 0x18. 16 stores 0, since 16 << 1 is 0x20, outside the mask, so OverView is
            // not changed.
            set { bitvector1 = (bitvector1 & ~0x0000001Eu) | ((value << 1) & 0x0000001E); }
        }
        /// <summary>
        /// Over View mode.
        /// </summary>
        public UInt32 OverView
        {
            get { return (bitvector1 & 0x00000020) >> 5; }
            // Bit 5: value 1 << 5 is 0x20.
            set { bitvector1 = (bitvector1 & ~0x00000020u) | ((value << 5) & 0x00000020); }
        }
    }

    #endregion

    /// <summary>
    /// Uses bits 0 to 4: the two-bit Side, then DWordPad, ApplyShadingData and ScanIR as one bit
    /// each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageFlag
    {
        public UInt32 bitvector1;

        /// <summary>
        /// b00: Both
        /// b01: Front
        /// b10: Back
        /// b11: reserved
        /// </summary>
        public UInt32 Side
        {
            // Two bits, so the result is one of the four codes above: word 0x6 gives Side 2 (Back)
            // and DWordPad 1.
            get { return bitvector1 & 0x00000003; }
            // Setting 3 stores b11, and setting 4 stores b00, since only value's low two bits
            // survive.
            set { bitvector1 = (bitvector1 & ~0x00000003u) | (value & 0x00000003); }
        }
        /// <summary>
        /// DWORD alignment
        /// </summary>
        public UInt32 DWordPad
        {
            get { return (bitvector1 & 0x00000004) >> 2; }
            // Bit 2, right above Side.
            set { bitvector1 = (bitvector1 & ~0x00000004u) | ((value << 2) & 0x00000004); }
        }
        /// <summary>
        /// Apply shading makr
        /// </summary>
        public UInt32 ApplyShadingData
        {
            get { return (bitvector1 & 0x00000008) >> 3; }
            // Bit 3: value 1 << 3 is 0x8.
            set { bitvector1 = (bitvector1 & ~0x00000008u) | ((value << 3) & 0x00000008); }
        }
        /// <summary>
        /// Graysale ScanIR
        /// </summary>
        public UInt32 ScanIR
        {
            get { return (bitvector1 & 0x00000010) >> 4; }
            // Bit 4 here; ScanFlag keeps its ScanIR in bit 28.
            set { bitvector1 = (bitvector1 & ~0x00000010u) | ((value << 4) & 0x00000010); }
        }
    }

    /// <summary>
    /// get old driver capability, KYE OS only
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OldDriverCapability   
    {
        /// <summary>
        /// Bits 0 to 4: Duplex in 0, DuplexOutputStyle in 1, the two-bit DuplexOutputCap in 2 and
        /// 3, and MultiPage in 4. HardwareCapability has the same names in bits 0, 17, 18 to 19 and
        /// 16, so a value moves between them through the properties, not by copying bitvector1.
        /// </summary>
        public UInt32 bitvector1;

        /// <summary>
        /// The scanner is duplex or simplex.
        /// </summary>
        public UInt32 Duplex
        {
            get { return bitvector1 & 0x00000001; }
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }
        /// <summary>
        /// Double size of image. (Sheetfed)
        /// </summary>
        public UInt32 DuplexOutputStyle
        {
            get { return (bitvector1 & 0x00000002) >> 1; }
            // Bit 1: value 1 << 1 is 0x2.
            set { bitvector1 = (bitvector1 & ~0x00000002u) | ((value << 1) & 0x00000002); }
        }
        /// <summary>
        /// Double size of image at any scan sources. (Sheetfed)
        /// </summary>
        public UInt32 DuplexOutputCap
        {
            // Two bits: word 0xC gives 3. Setting 5 stores 1, since 5 << 2 is 0x14 and masking
            // with 0xC keeps 0x4.
            get { return (bitvector1 & 0x0000000C) >> 2; }
            set { bitvector1 = (bitvector1 & ~0x0000000Cu) | ((value << 2) & 0x0000000C); }
        }
        /// <summary>
        /// Limited Multi-stream scan. (Sheetfed, KYE OS)
        /// </summary>
        public UInt32 MultiPage
        {
            get { return (bitvector1 & 0x00000010) >> 4; }
            // Bit 4, the highest bit this struct uses.
            set { bitvector1 = (bitvector1 & ~0x00000010u) | ((value << 4) & 0x00000010); }
        }
    }

    /// <summary>
    /// Bits 0 to 19 are used; MultiStream (2 to 3) and DuplexOutputCap (18 to 19) take two bits,
    /// the rest one each, and bits 20 to 31 are never changed by a setter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HardwareCapability
    {
        public UInt32 bitvector1;

        /// <summary>
        /// The scanner is duplex or simplex.
        /// </summary>
        public UInt32 Duplex
        {
            get { return bitvector1 & 0x00000001; }
            // Bit 0, the same position as Duplex in OldDriverCapability.
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }
        /// <summary>
        /// Sheetfed needs manual feed.
        /// </summary>
        public UInt32 ManualFeed
        {
            get { return (bitvector1 & 0x00000002) >> 1; }
            set { bitvector1 = (bitvector1 & ~0x00000002u) | ((value << 1) & 0x00000002); }
        }
        /// <summary>
        /// Multi-stream scan. (Sheetfed)
        /// </summary>
        public UInt32 MultiStream
        {
            // Two bits: word 0xC gives 3, and word 0x4 gives 1.
            get { return (bitvector1 & 0x0000000C) >> 2; }
            // Values above 3 wrap: 4 << 2 is 0x10, which the mask drops, so MultiStreamMultiMap in
            // bit 4 is not set.
            set { bitvector1 = (bitvector1 & ~0x0000000Cu) | ((value << 2) & 0x0000000C); }
        }
        /// <summary>
        /// Mutli-map image of a stream. (Sheetfed)
        /// </summary>
        public UInt32 MultiStreamMultiMap
        {
            get { return (bitvector1 & 0x00000010) >> 4; }
            // Bit 4, just above MultiStream.
            set { bitvector1 = (bitvector1 & ~0x00000010u) | ((value << 4) & 0x00000010); }
        }
        /// <summary>
        /// Brightness/Contrast corrections. (Sheetfed, Flatbed)
        /// </summary>
        public UInt32 BrightnessContrast
        {
            get { return (bitvector1 & 0x00000020) >> 5; }
            set { bitvector1 = (bitvector1 & ~0x00000020u) | ((value << 5) & 0x00000020); }
        }
        /// <summary>
        /// Independently control duplex output.
        /// </summary>
        public UInt32 DuplexMultiMode
        {
            get { return (bitvector1 & 0x00000040) >> 6; }
            set { bitvector1 = (bitvector1 & ~0x00000040u) | ((value << 6) & 0x00000040); }
        }
        /// <summary>
        /// Duplex image fully independent.
        /// </summary>
        public UInt32 DuplexMultiMap
        {
            get { return (bitvector1 & 0x00000080) >> 7; }
            set { bitvector1 = (bitvector1 & ~0x00000080u) | ((value << 7) & 0x00000080); }
        }
        /// <summary>
        /// Horizontal flip image.
        /// </summary>
        public UInt32 Mirror
        {
            get { return (bitvector1 & 0x00000100) >> 8; }
            // Bit 8: value 1 << 8 is 0x100.
            set { bitvector1 = (bitvector1 & ~0x00000100u) | ((value << 8) & 0x00000100); }
        }
        /// <summary>
        /// Vertical flip image.
        /// </summary>
        public UInt32 FlipFlop
        {
            get { return (bitvector1 & 0x00000200) >> 9; }
            // Bit 9: value 1 << 9 is 0x200.
            set { bitvector1 = (bitvector1 & ~0x00000200u) | ((value << 9) & 0x00000200); }
        }
        /// <summary>
        /// Filters. (Sheetfed)
        /// </summary>
        public UInt32 Filter
        {
            get { return (bitvector1 & 0x00000400) >> 10; }
            set { bitvector1 = (bitvector1 & ~0x00000400u) | ((value << 10) & 0x00000400); }
        }
        /// <summary>
        /// Error-Diffusion mode. (Flatbed)
        /// </summary>
        public UInt32 ErrorDiffusion
        {
            get { return (bitvector1 & 0x00000800) >> 11; }
            set { bitvector1 = (bitvector1 & ~0x00000800u) | ((value << 11) & 0x00000800); }
        }
        /// <summary>
        /// YCbCr image-format output. (Sheetfed, Flatbed)
        /// </summary>
        public UInt32 YCbCr
        {
            get { return (bitvector1 & 0x00001000) >> 12; }
            // Bit 12: value 1 << 12 is 0x1000.
            set { bitvector1 = (bitvector1 & ~0x00001000u) | ((value << 12) & 0x00001000); }
        }
        /// <summary>
        /// JPEG image-format output. (Sheetfed, Flatbed)
        /// </summary>
        public UInt32 Jpeg
        {
            get { return (bitvector1 & 0x00002000) >> 13; }
            // Bit 13: value 1 << 13 is 0x2000.
            set { bitvector1 = (bitvector1 & ~0x00002000u) | ((value << 13) & 0x00002000); }
        }
        /// <summary>
        /// 2-color image-format output.
        /// </summary>
        public UInt32 TwoColor
        {
            get { return (bitvector1 & 0x00004000) >> 14; }
            set { bitvector1 = (bitvector1 & ~0x00004000u) | ((value << 14) & 0x00004000); }
        }
        /// <summary>
        /// Word-aligned image.
        /// </summary>
        public UInt32 Padded
        {
            get { return (bitvector1 & 0x00008000) >> 15; }
            // Bit 15: value 1 << 15 is 0x8000.
            set { bitvector1 = (bitvector1 & ~0x00008000u) | ((value << 15) & 0x00008000); }
        }
        /// <summary>
        /// Limited Multi-stream scan. (Sheetfed, KYE OS)
        /// </summary>
        public UInt32 MultiPage
        {
            get { return (bitvector1 & 0x00010000) >> 16; }
            // Bit 16 here, where OldDriverCapability uses bit 4.
            set { bitvector1 = (bitvector1 & ~0x00010000u) | ((value << 16) & 0x00010000); }
        }
        /// <summary>
        /// Double size of image. (Sheetfed)
        /// </summary>
        public UInt32 DuplexOutputStyle
        {
            get { return (bitvector1 & 0x00020000) >> 17; }
            // Bit 17 here, where OldDriverCapability uses bit 1.
            set { bitvector1 = (bitvector1 & ~0x00020000u) | ((value << 17) & 0x00020000); }
        }
        /// <summary>
        /// Double size of image at any scan sources. (Sheetfed)
        /// </summary>
        public UInt32 DuplexOutputCap
        {
            // Bits 18 and 19: word 0xC0000 gives 3.
            get { return (bitvector1 & 0x000C0000) >> 18; }
            // Only value's low two bits are kept: 6 stores 0x80000, which reads back as 2.
            set { bitvector1 = (bitvector1 & ~0x000C0000u) | ((value << 18) & 0x000C0000); }
        }
    }

    /// <summary>
    /// Bits 0 to 11 are used: the two-bit MultiStream, then one-bit flags up to MultiColorDropout
    /// in bit 11. The shared names sit lower than in HardwareCapability, for example Mirror in bit
    /// 6 here against bit 8 there.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SoftwareCapability
    {
        public uint bitvector1;

        /// <summary>
        /// Multi-stream scan. (Sheetfed)
        /// </summary>
        public UInt32 MultiStream
        {
            // Two bits at the bottom of the word: word 0x3 gives 3.
            get { return bitvector1 & 0x00000003; }
            // Shifting by 0 leaves value as it is, and the mask keeps its two low bits: 6 stores
            // 2.
            set { bitvector1 = (bitvector1 & ~0x00000003u) | ((value << 0) & 0x00000003); }
        }
        /// <summary>
        /// Multi-map image of a stream. (Sheetfed)
        /// </summary>
        public UInt32 MultiStreamMultiMap
        {
            get { return (bitvector1 & 0x00000004) >> 2; }
            // Bit 2: value 1 << 2 is 0x4.
            set { bitvector1 = (bitvector1 & ~0x00000004u) | ((value << 2) & 0x00000004); }
        }
        /// <summary>
        /// Brightness/Contrast corrections. (Sheetfed, Flatbed)
        /// </summary>
        public UInt32 BrightnessContrast
        {
            get { return (bitvector1 & 0x00000008) >> 3; }
            // Bit 3: value 1 << 3 is 0x8.
            set { bitvector1 = (bitvector1 & ~0x00000008u) | ((value << 3) & 0x00000008); }
        }
        /// <summary>
        /// Independently control duplex output.
        /// </summary>
        public UInt32 DuplexMultiMode
        {
            get { return (bitvector1 & 0x00000010) >> 4; }
            set { bitvector1 = (bitvector1 & ~0x00000010u) | ((value << 4) & 0x00000010); }
        }
        /// <summary>
        /// duplex image fully independent.
        /// </summary>
        public UInt32 DuplexMultiMap
        {
            get { return (bitvector1 & 0x00000020) >> 5; }
            set { bitvector1 = (bitvector1 & ~0x00000020u) | ((value << 5) & 0x00000020); }
        }
        /// <summary>
        /// Horizontal flip image.
        /// </summary>
        public UInt32 Mirror
        {
            get { return (bitvector1 & 0x00000040) >> 6; }
            // Bit 6: value 1 << 6 is 0x40.
            set { bitvector1 = (bitvector1 & ~0x00000040u) | ((value << 6) & 0x00000040); }
        }
        /// <summary>
        /// Vertical flip image.
        /// </summary>
        public UInt32 FlipFlop
        {
            get { return (bitvector1 & 0x00000080) >> 7; }
            set { bitvector1 = (bitvector1 & ~0x00000080u) | ((value << 7) & 0x00000080); }
        }
        /// <summary>
        /// Limited Multi-stream scan. (Sheetfed, KYE OS)
        /// </summary>
        public UInt32 MultiPage
        {
            get { return (bitvector1 & 0x00000100) >> 8; }
            // Bit 8: value 1 << 8 is 0x100.
            set { bitvector1 = (bitvector1 & ~0x00000100u) | ((value << 8) & 0x00000100); }
        }
        public UInt32 AutoCrop
        {
            get { return (bitvector1 & 0x00000200) >> 9; }
            // Bit 9: word 0x200 gives AutoCrop 1.
            set { bitvector1 = (bitvector1 & ~0x00000200u) | ((value << 9) & 0x00000200); }
        }
        public UInt32 AutoDeskew
        {
            get { return (bitvector1 & 0x00000400) >> 10; }
            // Bit 10: value 1 << 10 is 0x400.
            set { bitvector1 = (bitvector1 & ~0x00000400u) | ((value << 10) & 0x00000400); }
        }
        public UInt32 MultiColorDropout
        {
            get { return (bitvector1 & 0x00000800) >> 11; }
            // One bit here, bit 11, while ScanFlag's MultiColorDropout takes three bits.
            set { bitvector1 = (bitvector1 & ~0x00000800u) | ((value << 11) & 0x00000800); }
        }
    }

    /// <summary>
    /// Edge is bit 0 and Noise is bit 1, so word 0x3 has both on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Filter
    {
        public UInt32 bitvector1;

        /// <summary>
        /// 銳化濾鏡
        /// </summary>
        public UInt32 Edge
        {
            get { return bitvector1 & 0x00000001; }
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }
        /// <summary>
        /// 濾除雜訊
        /// </summary>
        public UInt32 Noise
        {
            get { return (bitvector1 & 0x00000002) >> 1; }
            set { bitvector1 = (bitvector1 & ~0x00000002u) | ((value << 1) & 0x00000002); }
        }
    }

    /// <summary>
    /// Three independent bits, so several modes can be set at once: word 0x6 reads Gray 1 and Color
    /// 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ColorModeCapability
    {
        public UInt32 bitvector1;

        /// <summary>
        /// Bi-Level(Black/White)
        /// </summary>
        public UInt32 BW
        {
            get { return bitvector1 & 0x00000001; }
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }
        /// <summary>
        /// Gray-Scale
        /// </summary>
        public UInt32 Gray
        {
            get { return (bitvector1 & 0x00000002) >> 1; }
            set { bitvector1 = (bitvector1 & ~0x00000002u) | ((value << 1) & 0x00000002); }
        }
        /// <summary>
        /// Color
        /// </summary>
        public UInt32 Color
        {
            get { return (bitvector1 & 0x00000004) >> 2; }
            set { bitvector1 = (bitvector1 & ~0x00000004u) | ((value << 2) & 0x00000004); }
        }
    }

    /// <summary>
    /// Bits 0 to 26 are used; PaperAlign (3 to 4), SimplexButton (8 to 10) and MaterialType (23 to
    /// 25) take more than one bit, and bits 27 to 31 are never changed by a setter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ScanCapabiliry
    {
        public uint bitvector1;

        /// <summary>
        /// 不需要預覽
        /// </summary>
        public UInt32 NoPreview
        {
            get { return bitvector1 & 0x00000001; }
            set { bitvector1 = (bitvector1 & ~0x00000001u) | (value & 0x00000001); }
        }
        /// <summary>
        /// 反方向
        /// </summary>
        public UInt32 BackwardScan
        {
            // Bit 1: word 0x2 gives 1.
            get { return (bitvector1 & 0x00000002) >> 1; }   
            set { bitvector1 = (bitvector1 & ~0x00000002u) | ((value << 1) & 0x00000002); }
        }
        /// <summary>
        /// 支援連續掃描
        /// </summary>
        public UInt32 BatchScan
        {
            get { return (bitvector1 & 0x00000004) >> 2; }
            set { bitvector1 = (bitvector1 & ~0x00000004u) | ((value << 2) & 0x00000004); }
        }
        /// <summary>
        /// 去歪斜對齊方式
        /// </summary>
        public UInt32 PaperAlign
        {
            // Two bits: word 0x18 gives 3, and word 0x10 gives 2.
            get { return (bitvector1 & 0x00000018) >> 3; }
            // 5 stores 1, since 5 << 3 is 0x28 and masking with 0x18 keeps 0x8; SupportIR in bit 5
            // is not set.
            set { bitvector1 = (bitvector1 & ~0x00000018u) | ((value << 3) & 0x00000018); }
        }
        public UInt32 SupportIR
        {
            get { return (bitvector1 & 0x00000020) >> 5; }
            set { bitvector1 = (bitvector1 & ~0x00000020u) | ((value << 5) & 0x00000020); }
        }
        public UInt32 AdfOverScan
        {
            get { return (bitvector1 & 0x00000040) >> 6; }
            set { bitvector1 = (bitvector1 & ~0x00000040u) | ((value << 6) & 0x00000040); }
        }
        public UInt32 DuplexButton
        {
            // Bit 7, just below the SimplexButton field.
            get { return (bitvector1 & 0x00000080) >> 7; }
            set { bitvector1 = (bitvector1 & ~0x00000080u) | ((value << 7) & 0x00000080); }
        }
        public UInt32 SimplexButton
        {
            // Three bits, values 0 to 7: word 0x500 gives 5.
            get { return (bitvector1 & 0x00000700) >> 8; }
            // 8 stores 0, since 8 << 8 is 0x800, which falls in BackwardEjectPaper's bit and is
            // masked off.
            set { bitvector1 = (bitvector1 & ~0x00000700u) | ((value << 8) & 0x00000700); }
        }
        public UInt32 BackwardEjectPaper
        {
            get { return (bitvector1 & 0x00000800) >> 11; }
            set { bitvector1 = (bitvector1 & ~0x00000800u) | ((value << 11) & 0x00000800); }
        }
        public UInt32 ManualEjectPaper
        {
            get { return (bitvector1 & 0x00001000) >> 12; }
            // Bit 12: value 1 << 12 is 0x1000.
            set { bitvector1 = (bitvector1 & ~0x00001000u) | ((value << 12) & 0x00001000); }
        }
        /// <summary>
        /// 可調整紙張大小
        /// </summary>
        public UInt32 SetPaperSize
        {
            get { return (bitvector1 & 0x00002000) >> 13; }
            set { bitvector1 = (bitvector1 & ~0x00002000u) | ((value << 13) & 0x00002000); }
        }
        public UInt32 ReadCounter
        {
            get { return (bitvector1 & 0x00004000) >> 14; }
            // Bit 14: value 1 << 14 is 0x4000.
            set { bitvector1 = (bitvector1 & ~0x00004000u) | ((value << 14) & 0x00004000); }
        }
        /// <summary>
        /// Display scan count
        /// </summary>
        public UInt32 ScanCount
        {
            get { return (bitvector1 & 0x00008000) >> 15; }
            // Bit 15 here; ScanFlag's ScanCount is bit 22.
            set { bitvector1 = (bitvector1 & ~0x00008000u) | ((value << 15) & 0x00008000); }
        }
        public UInt32 EnhanceEdgeColor
        {
            get { return (bitvector1 & 0x00010000) >> 16; }
            set { bitvector1 = (bitvector1 & ~0x00010000u) | ((value << 16) & 0x00010000); }
        }
        public UInt32 MultiFeed
        {
            get { return (bitvector1 & 0x00020000) >> 17; }
            // Bit 17 here; ScanFlag's MultiFeed is bit 24.
            set { bitvector1 = (bitvector1 & ~0x00020000u) | ((value << 17) & 0x00020000); }
        }
        /// <summary>
        /// 多重去色
        /// </summary>
        public UInt32 MultiColorDropout
        {
            get { return (bitvector1 & 0x00040000) >> 18; }
            // One bit, bit 18: setting 5 stores 1 and setting 2 stores 0, so a three-bit ScanFlag
            // value does not fit here.
            set { bitvector1 = (bitvector1 & ~0x00040000u) | ((value << 18) & 0x00040000); }
        }
        /// <summary>
        /// 下掃描設定支援
        /// </summary>
        public UInt32 SupportMultiSettingBottomUp
        {
            get { return (bitvector1 & 0x00080000) >> 19; }
            set { bitvector1 = (bitvector1 & ~0x00080000u) | ((value << 19) & 0x00080000); }
        }
        /// <summary>
        /// 支援長紙掃描
        /// </summary>
        public UInt32 LongPaper
        {
            get { return (bitvector1 & 0x00100000) >> 20; }
            // Bit 20: value 1 << 20 is 0x100000.
            set { bitvector1 = (bitvector1 & ~0x00100000u) | ((value << 20) & 0x00100000); }
        }
        /// <summary>
        /// 支援紙張感應器
        /// </summary>
        public UInt32 DetectPaperSensor
        {
            get { return (bitvector1 & 0x00200000) >> 21; }
            set { bitvector1 = (bitvector1 & ~0x00200000u) | ((value << 21) & 0x00200000); }
        }
        public UInt32 AttachedSource
        {
            get { return (bitvector1 & 0x00400000) >> 22; }
            // Bit 22: value 1 << 22 is 0x400000.
            set { bitvector1 = (bitvector1 & ~0x00400000u) | ((value << 22) & 0x00400000); }
        }
        public UInt32 MaterialType
        {
            // The underscores are digit separators; the field is bits 23 to 25, values 0 to 7:
            // word 0x0100_0000 gives 2. ScanFlag's MaterialType is two bits, in 30 and 31.
            get { return (bitvector1 & 0x0380_0000) >> 23; }
            // 9 stores 1, since 9 << 23 sets bit 26, which the mask drops, so MultiExposure is not
            // changed.
            set { bitvector1 = (bitvector1 & ~0x0380_0000u) | ((value << 23) & 0x0380_0000); }
        }
        public UInt32 MultiExposure
        {
            get { return (bitvector1 & 0x0400_0000) >> 26; }
            // Bit 26, the highest bit this struct uses.
            set { bitvector1 = (bitvector1 & ~0x0400_0000u) | ((value << 26) & 0x0400_0000); }
        }
    }
}
