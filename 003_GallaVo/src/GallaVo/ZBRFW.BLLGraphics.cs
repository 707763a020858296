/*
 * Wraps one ZMotifGraphics canvas so callers can compose an image with System.Drawing fonts and
 * colors and get it back as bytes. The constructor creates the canvas and a nested Barcode bound
 * to the same object, so barcode settings and drawing go to the canvas that also holds the shapes
 * and text. InitGraphics gives the canvas its size, orientation and ribbon type. The Draw methods
 * add to it, and CreateBitmap returns the result. Every color passes through the canvas's
 * IntegerFromColor, and every local enum is cast to its library counterpart by number. Dispose
 * clears and closes the canvas and drops both references.
 */
using System;
using System.Security.Cryptography;
using System.Drawing;

using ZMTGraphics;
using GallaVo.ObroRio;

namespace GallaVo
{    
    public partial class ZBRFW
    {
        //---------------------------------------------------------------
        public class BLLGraphics : IDisposable
        {
            /// <summary>
            /// The single library canvas for this wrapper. The nested Barcode holds the same
            /// reference. Dispose sets this field to null, so any member that reads it throws
            /// NullReferenceException after Dispose.
            /// </summary>
            private ZMotifGraphics _graphics = null;
            /// <summary>
            /// Created together with _graphics and bound to it. Callers reach it through IBarcode
            /// to set barcode options and draw barcodes on the same canvas.
            /// </summary>
            private Barcode _barcode = null;

            public BLLGraphics()
            {
                // In a new instance the field is always null, so this branch always runs. Both
                // objects are built here together, so the Barcode can never hold a different
                // canvas from this wrapper's.
                if (null == _graphics)
                {
                    _graphics = new ZMotifGraphics();
                    _barcode = new Barcode(_graphics);
                }
            }
            //---------------------------------------------------------------
            ~BLLGraphics()
            {
                // Runs only when Dispose was never called, because Dispose calls
                // GC.SuppressFinalize. In that case it still clears and closes the library canvas.
                this.Dispose();
            }
            //---------------------------------------------------------------
            public Barcode IBarcode
            {
                // Returns the Barcode that shares this canvas, or null once Dispose has run.
                get { return _barcode; }
            }
            //---------------------------------------------------------------
            public PRINTER_MODEL_TYPE PrinterModel
            {
                // The conversion in both directions is a numeric cast. PRINTER_MODEL_TYPE's values
                // 0, 1 and 2 must therefore keep the same numbers as
                // ZMotifGraphics.PrinterModelTypeEnum, or the wrong model is read or set.
                get { return (PRINTER_MODEL_TYPE)_graphics.PrinterModel; }
                set { _graphics.PrinterModel = (ZMotifGraphics.PrinterModelTypeEnum)value; }
            }

            //---------------------------------------------------------------
            public void InitGraphics(int width, int height, ORIENTATION orientation, PRINT_TYPE ribbonType)
            {
                // Orientation and ribbon type are cast by number into the library enums, so
                // ORIENTATION and PRINT_TYPE must hold matching values. Width and height set the
                // canvas that later Draw calls paint onto.
                _graphics.InitGraphics(width, height, (ZMotifGraphics.ImageOrientationEnum)orientation, (ZMotifGraphics.RibbonTypeEnum)ribbonType);
            }
            //---------------------------------------------------------------
            public void DrawImage(byte[] imageData, float x, float y, int width, int height, int opacity)
            {
                // The library signature takes the array by ref. Because imageData is this method's
                // own copy of the reference, a reassignment by the library would not reach the
                // caller's variable.
                _graphics.DrawImage(ref imageData, x, y, width, height, opacity);
            }
            //---------------------------------------------------------------
            public void DrawText(float x, float y, float angle, string text, Font font, Color color)
            {
                // The Font is split into family name, size and style. FontStyle is a flags enum
                // cast by value, so Bold (1) with Italic (2) reaches the library as 3. The library
                // enum must treat that combined number the same way.
                _graphics.DrawTextString(x, y, angle, text, font.FontFamily.Name, font.Size, (ZMotifGraphics.FontTypeEnum)font.Style, _graphics.IntegerFromColor(color));
            }
            //---------------------------------------------------------------
            public void DrawTextRect(float x, float y, float width, float height, float angle, TEXT_ALIGNMENT vAlignment, TEXT_ALIGNMENT hAlignment,
                string text, Font font, Color color)
            {
                // Both TEXT_ALIGNMENT values are cast by number. They are passed vertical first,
                // then horizontal, which is the same order this method takes them in, so swapping
                // the arguments at a call site swaps the layout.
                _graphics.DrawTextRect(x, y, width, height, angle, (ZMotifGraphics.TextAlignmentEnum)vAlignment, (ZMotifGraphics.TextAlignmentEnum)hAlignment,
                    text, font.FontFamily.Name, font.Size, (ZMotifGraphics.FontTypeEnum)font.Style, _graphics.IntegerFromColor(color));
            }
            //---------------------------------------------------------------
            public void DrawLine(float x1, float y1, float x2, float y2, Color color, float thickness)
            {
                // Here color comes before thickness. DrawRectangle, DrawRoundedRectangle and
                // DrawEllipse take thickness first. Each wrapper keeps its library call's own
                // argument order.
                _graphics.DrawLine(x1, y1, x2, y2, _graphics.IntegerFromColor(color), thickness);
            }
            //---------------------------------------------------------------
            public void DrawRectangle(float x, float y, float width, float height, float thickness, Color color)
            {
                _graphics.DrawRectangle(x, y, width, height, thickness, _graphics.IntegerFromColor(color));
            }
            //---------------------------------------------------------------
            public void DrawFillRectangle(float x, float y, float width, float height, Color fillColor)
            {
                // Filled shapes take only a fill color and no thickness. The same holds for the
                // rounded and elliptical fill variants below.
                _graphics.DrawFillRectangle(x, y, width, height, _graphics.IntegerFromColor(fillColor));
            }
            //---------------------------------------------------------------
            public void DrawRoundedRectangle(float x, float y, float width, float height, float radius, float thickness, Color color)
            {
                // The radius sits between the box and the thickness. It is passed unchanged to the
                // library, which rounds the corners of the x, y, width, height box.
                _graphics.DrawRoundedRectangle(x, y, width, height, radius, thickness, _graphics.IntegerFromColor(color));
            }
            //---------------------------------------------------------------
            public void DrawFillRoundedRectangle(float x, float y, float width, float height, float radius, Color fillColor)
            {
                _graphics.DrawFillRoundedRectangle(x, y, width, height, radius, _graphics.IntegerFromColor(fillColor));
            }
            //---------------------------------------------------------------
            public void DrawEllipse(float x, float y, float width, float height, float thickness, Color color)
            {
                _graphics.DrawEllipse(x, y, width, height, thickness, _graphics.IntegerFromColor(color));
            }
            //---------------------------------------------------------------
            public void DrawFillEllipse(float x, float y, float width, float height, Color fillColor)
            {
                _graphics.DrawFillEllipse(x, y, width, height, _graphics.IntegerFromColor(fillColor)); ;
            }
            //---------------------------------------------------------------
            public byte[] CreateBitmap()
            {
                int actualSize = 0;
                // Returns the composed canvas as a byte array produced by the library. The array
                // is handed to the caller as is.
                return _graphics.CreateBitmap(out actualSize);
            }
            //---------------------------------------------------------------
            public void Dispose()
            {
                // The canvas is cleared and then closed, in that order. The field is set to null,
                // so a second Dispose skips this block.
                if (null != _graphics)
                {
                    _graphics.ClearGraphics();
                    _graphics.CloseGraphics();
                    _graphics = null;
                }
                if (null != _barcode)
                {
                    // The Barcode owns nothing but a reference to the canvas closed above, so
                    // dropping the reference is all its cleanup needs.
                    _barcode = null;
                }
                // Keeps the finalizer from running this cleanup again after an explicit Dispose.
                GC.SuppressFinalize(this);
            }
            //---------------------------------------------------------------
            void IDisposable.Dispose()
            {
                // The explicit interface member forwards to the public Dispose, so a using block
                // and a direct call run the same cleanup.
                this.Dispose();
                GC.SuppressFinalize(this);
            }

            #region Nested Classes

            //---------------------------------------------------------------
            public class Barcode
            {
                /// <summary>
                /// The canvas shared with the outer BLLGraphics. Every setter in this class writes
                /// straight to _graphics.Barcode, and there are no getters, so settings live only
                /// in the library object until DrawBarcode uses them.
                /// </summary>
                private ZMotifGraphics _graphics;

                /// <summary>
                /// The canvas is received, not created. Its lifetime belongs to the outer
                /// BLLGraphics, whose Dispose closes it.
                /// </summary>
                public Barcode(ZMotifGraphics graphics)
                {
                    _graphics = graphics;
                }
                //----------------------------------------------------
                public Font BarcodeFont
                {
                    set { _graphics.Barcode.Font = value; }
                }
                //----------------------------------------------------
                public Double BarRatio
                {
                    set { _graphics.Barcode.BarRatio = value; }
                }
                //----------------------------------------------------
                public Double BarWidth
                {
                    set { _graphics.Barcode.BarWidth = value; }
                }
                //----------------------------------------------------
                public Double BarHeight
                {
                    set { _graphics.Barcode.BarHeight = value; }
                }
                //----------------------------------------------------
                public Double QuietZoneWidth
                {
                    set { _graphics.Barcode.QuietZoneWidth = value; }
                }
                //----------------------------------------------------
                public bool DisplayCode
                {
                    set { _graphics.Barcode.DisplayCode = value; }
                }
                //----------------------------------------------------
                public Int32 Rotation
                {
                    // Rotation, BarcodeType, CodeAlignment and Code128CharacterSet take plain
                    // integers cast into library enums. C# accepts the cast even for a number that
                    // matches no enum member, so range checks are left to the library.
                    set { _graphics.Barcode.Rotation = (ZMTGraphics.Barcode.RotationTypeEnum)value; }
                }                
                //----------------------------------------------------
                public Color BackColor
                {
                    // Colors are converted by the same canvas's IntegerFromColor, exactly as the
                    // drawing methods do.
                    set { _graphics.Barcode.BackColor = _graphics.IntegerFromColor(value); }
                }
                //----------------------------------------------------
                public Color BarColor
                {
                    set { _graphics.Barcode.BarColor = _graphics.IntegerFromColor(value); }
                }
                //----------------------------------------------------
                public Color ForeColor
                {
                    set { _graphics.Barcode.ForeColor = _graphics.IntegerFromColor(value); }
                }
                //----------------------------------------------------
                public Int32 BarcodeType
                {
                    set { _graphics.Barcode.BarcodeType = (ZMTGraphics.Barcode.BarcodeTypeEnum)value; }
                }
                //----------------------------------------------------
                public String ValueToEncode
                {
                    set { _graphics.Barcode.ValueToEncode = value; }
                }
                //----------------------------------------------------
                public Int32 CodeAlignment
                {
                    set { _graphics.Barcode.CodeAlignment = (ZMTGraphics.Barcode.TextAlignmentEnum)value; }
                }
                //----------------------------------------------------
                public bool AddChecksum
                {
                    set { _graphics.Barcode.AddChecksum = value; }
                }
                //----------------------------------------------------
                public bool DisplayChecksum
                {
                    set { _graphics.Barcode.DisplayChecksum = value; }
                }
                //----------------------------------------------------
                public bool Code39And93Extended
                {
                    set { _graphics.Barcode.Code39And93Properties.Extended = value; }
                }
                //----------------------------------------------------
                public Int32 Code128CharacterSet
                {
                    set { _graphics.Barcode.Code128Properties.CharacterSet = (ZMTGraphics.Barcode.Code128Props.CharacterSetEnum)value; }
                }
                //----------------------------------------------------
                public String UPCESystem
                {
                    // UPCESystem, EanUpcSupplementType and Pdf417ErrorCorrectionLevel take a
                    // string holding a number. Convert.ToInt32 turns "1" into 1, which is then
                    // cast to the enum. Text that is not an integer throws FormatException, and
                    // null yields 0.
                    set { _graphics.Barcode.EanUpcProperties.UPCESystem = (ZMTGraphics.Barcode.EANUPCProps.UPCENumberSystemEnum)System.Convert.ToInt32(value); }
                }
                //----------------------------------------------------
                public bool EanUpcDisplayGuardBar
                {
                    set { _graphics.Barcode.EanUpcProperties.DisplayGuardBar = value; }
                }
                //----------------------------------------------------
                public bool EanUpcLightMarginIndicator
                {
                    set { _graphics.Barcode.EanUpcProperties.DisplayLightMarginIndicator = value; }
                }
                //----------------------------------------------------
                public Double EanUpcGuardBarHeight
                {
                    set { _graphics.Barcode.EanUpcProperties.GuardBarHeight = value; }
                }
                //----------------------------------------------------
                public String EanUpcSupplementCode
                {
                    set { _graphics.Barcode.EanUpcProperties.SupplementCode = value; }
                }
                //----------------------------------------------------
                public Double EanUpcSupplementSeparation
                {
                    set { _graphics.Barcode.EanUpcProperties.SupplementSeparation = value; }
                }
                //----------------------------------------------------
                public Double EanUpcSupplementTopMargin
                {
                    set { _graphics.Barcode.EanUpcProperties.SupplementTopMargin = value; }
                }
                //----------------------------------------------------
                public String EanUpcSupplementType
                {
                    set { _graphics.Barcode.EanUpcProperties.SupplementType = (ZMTGraphics.Barcode.EANUPCProps.SupplementTypeEnum)System.Convert.ToInt32(value); }
                }
                //----------------------------------------------------
                public Double Pdf417AspectRatio
                {
                    set { _graphics.Barcode.Pdf417Properties.AspectRatio = value; }
                }
                //----------------------------------------------------
                public Int32 Pdf417Columns
                {
                    set { _graphics.Barcode.Pdf417Properties.Columns = value; }
                }
                //----------------------------------------------------
                public Int32 Pdf417Rows
                {
                    set { _graphics.Barcode.Pdf417Properties.Rows = value; }
                }
                //----------------------------------------------------
                public String Pdf417CompactionType
                {
                    // The compaction type, the MicroPDF417 version and the three QR settings are
                    // parsed by member name with Enum.Parse, ignoring case. Any letter case of a
                    // valid name works, and so does a numeric string. An unknown name throws
                    // ArgumentException, and null throws ArgumentNullException.
                    set { _graphics.Barcode.Pdf417Properties.CompactionType = 
                        (ZMTGraphics.Barcode.Pdf417Props.CompactionTypeEnum)System.Enum.Parse(typeof(ZMTGraphics.Barcode.Pdf417Props.CompactionTypeEnum), value, true); }
                }
                //----------------------------------------------------
                public String Pdf417ErrorCorrectionLevel
                {
                    // This one is read as a number, like UPCESystem, not by name like the
                    // compaction type above.
                    set { _graphics.Barcode.Pdf417Properties.ErrorCorrectionLevel = (ZMTGraphics.Barcode.Pdf417Props.ErrorCorrectionLevelEnum)System.Convert.ToInt32(value); }
                }
                //----------------------------------------------------
                public String Pdf417FileID
                {
                    set { _graphics.Barcode.Pdf417Properties.FileID = value; }
                }
                //----------------------------------------------------
                public Int32 Pdf417SegmentCount
                {
                    set { _graphics.Barcode.Pdf417Properties.SegmentCount = value; }
                }
                //----------------------------------------------------
                public Int32 Pdf417SegmentIndex
                {
                    set { _graphics.Barcode.Pdf417Properties.SegmentIndex = value; }
                }
                //----------------------------------------------------
                public bool Pdf417Truncated
                {
                    set { _graphics.Barcode.Pdf417Properties.Truncated = value; }
                }
                //----------------------------------------------------
                public String MicroPDF417Version
                {
                    set { _graphics.Barcode.Pdf417Properties.MicroPDF417Version = 
                        (ZMTGraphics.Barcode.Pdf417Props.MicroPDF417VersionEnum)System.Enum.Parse(typeof(ZMTGraphics.Barcode.Pdf417Props.MicroPDF417VersionEnum), value, true); 
                    }
                }
                //----------------------------------------------------
                public String EncodingType
                {
                    set { _graphics.Barcode.QRCodeProperties.EncodingType = 
                        (ZMTGraphics.Barcode.QRCodeProps.QREncodingTypeEnum)System.Enum.Parse(typeof(ZMTGraphics.Barcode.QRCodeProps.QREncodingTypeEnum), value, true); 
                    }
                }
                //----------------------------------------------------
                public String ErrorCorrectionLevel
                {
                    set { _graphics.Barcode.QRCodeProperties.ErrorCorrectionLevel =
                        (ZMTGraphics.Barcode.QRCodeProps.ErrorCorrectionLevelEnum)System.Enum.Parse(typeof(ZMTGraphics.Barcode.QRCodeProps.ErrorCorrectionLevelEnum), value, true);
                    }
                }
                //----------------------------------------------------
                public String CodeVersion
                {
                    set { _graphics.Barcode.QRCodeProperties.CodeVersion =
                        (ZMTGraphics.Barcode.QRCodeProps.CodeVersionTypeEnum)System.Enum.Parse(typeof(ZMTGraphics.Barcode.QRCodeProps.CodeVersionTypeEnum), value, true);
                    }
                }
                //----------------------------------------------------
                public Double ModuleSize
                {
                    set { _graphics.Barcode.QRCodeProperties.ModuleSize = value; }
                }
                //----------------------------------------------------
                public String EncodingName
                {
                    set { _graphics.Barcode.QRCodeProperties.EncodingName = value; }
                }
                //----------------------------------------------------
                // methods
                //----------------------------------------------------
                public void DrawBarcode(float x, float y, float width, float height)
                {
                    // Draws with whatever options were last set through the setters above. The
                    // fifth library argument is passed as 0 on every call.
                    _graphics.Barcode.DrawBarcode(x, y, width, height, 0);
                }
                //----------------------------------------------------
            }
            
            #endregion
            //---------------------------------------------------------------
            public enum PRINTER_MODEL_TYPE
            {
                /// <summary>
                /// PrinterModel casts between this enum and the library's by value, so these
                /// numbers must stay aligned with it.
                /// </summary>
                ZXPSeries7 = 0,
                ZXPSeries8 = 1,
                ZXPSeries3 = 2
            }
        }
        //-------------------------------------------------------------------------
    }
}
