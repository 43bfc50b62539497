using System.Globalization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using BottomBorder = DocumentFormat.OpenXml.Wordprocessing.BottomBorder;
using Break = DocumentFormat.OpenXml.Wordprocessing.Break;
using Color = DocumentFormat.OpenXml.Wordprocessing.Color;
using Drawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using Image = System.Drawing.Image;
using InsideHorizontalBorder = DocumentFormat.OpenXml.Wordprocessing.InsideHorizontalBorder;
using InsideVerticalBorder = DocumentFormat.OpenXml.Wordprocessing.InsideVerticalBorder;
using LeftBorder = DocumentFormat.OpenXml.Wordprocessing.LeftBorder;
using NonVisualGraphicFrameDrawingProperties = DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using ParagraphProperties = DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties;
using RightBorder = DocumentFormat.OpenXml.Wordprocessing.RightBorder;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using RunProperties = DocumentFormat.OpenXml.Wordprocessing.RunProperties;
using Style = DocumentFormat.OpenXml.Wordprocessing.Style;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using TableCellProperties = DocumentFormat.OpenXml.Wordprocessing.TableCellProperties;
using TableProperties = DocumentFormat.OpenXml.Wordprocessing.TableProperties;
using TableRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;
using TopBorder = DocumentFormat.OpenXml.Wordprocessing.TopBorder;

namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// A class which contains static methods which help building the word report.
/// </summary>
public static class OpenXmlDocumentBuildingHelper
{
    // EMU = EnglishMetricUnits. The length (or height) of an image. The image can be scaled given the width to height ratio given the image resolution.
    // See: https://stackoverflow.com/questions/18966960/resize-a-picture-inserted-with-open-xml-sdk-2-0
    private const int EmusPerInch = 914400;

    public static void NewPage(this Body body)
    {
        // The page break sits in its own empty paragraph, so it does not join the text that
        // follows.
        body.AppendChild(new Paragraph(new Run(new Break { Type = BreakValues.Page })));
    }

    //-----------------------
    // Create cell function
    //-----------------------
    // Create cell with a given text.
    public static TableCell BuildTextTableCell(string text, bool bold, int width, bool isVerticallyMerged = false, MergedCellValues? verticalMergeType = null)
    {
        TableCell newCell = new TableCell(BuildParagraphForTextCell(text, bold), GetTableCellProperties(width, isVerticallyMerged, verticalMergeType));
        return newCell;
    }
    
    //Create cell with an image in it.
    public static TableCell BuildImageTableCell(MemoryStream image, int width, MainDocumentPart mainPart)
    {
        // Create new cell based off the table barchart image which was passed in.
        TableCell imageCell = new TableCell(GetTableCellProperties(width));

        // Add the image part to the cell
        imageCell.AddImageToTableCell(image, mainPart);

        return imageCell;
    }

    /// <summary>
    /// Adds a column of strings to the right side of an existing table.
    /// </summary>
    /// <param name="table">The table to which the new column will be appended.</param>
    /// <param name="entries">An enumerable of strings which will all be added to cells.</param>
    /// <param name="mergeTableHeader">A boolean indicating whether or not to merge the header
    /// for the new column with the one already existing in the table.</param>
    public static void AppendStringColumnToTable(this Table table, IEnumerable<string> entries, int width, bool mergeTableHeader)
    {
        // make sure there are the right number of entries in the content passed in
        var rows = table.Elements<TableRow>().ToList();
        var entryList = entries.ToList();
        // One entry is needed per existing row, header included, in row order. An empty table only
        // accepts an empty list and then adds nothing.
        if (rows.Count != entryList.Count)
        {
            throw new ArgumentException("Incorrect number of elements to add to table.");
        }
        var i = 0;
        
        // add cell to end of each row with its corresponding string.
        foreach (var row in rows)
        {
            var tableCell = BuildTextTableCell(entryList.ElementAt(i), false, width);
            // for the header if we're merging, we have to give it specific attributes
            if (mergeTableHeader && i == 0)
            {
                // Only the first row (the header) is merged. The cell count is taken before the
                // new cell is appended. If the header row holds exactly one cell, the new cell
                // restarts a merge; otherwise it continues the merge started to its left.
                tableCell.MergeCellHorizontally(row.OfType<TableCell>().Count() == 1);
            }
            row.AppendChild(tableCell);
            i++;
        }
    }

    /// <summary>
    /// Returns a new table in the relevant DXA format.
    /// </summary>
    public static Table StartNewFormattedTable()
    {
        var newTable = new Table();
        // The properties are appended to an empty table, so they become its first child, ahead of
        // any rows added later.
        newTable.AddStandardProperties();
        return newTable;
    }

    /// <summary>
    /// Appends cells (new row) to an existing table.
    /// </summary>
    /// <param name="table">The table.</param>
    /// <param name="rowContent">The content of the row as strings.</param>
    /// <param name="bold">Whether or not the cells should be bold.</param>
    public static void AppendRowToTable(this Table table, IEnumerable<string> rowContent, bool bold, IEnumerable<int> widths)
    {
        var newRow = new TableRow();
        // Zip stops at the shorter sequence, so any extra texts or widths are silently dropped and
        // the row gets fewer cells.
        foreach (var (text, width) in rowContent.Zip(widths, (text, width) => (text, width)))
        {
            newRow.AppendChild(BuildTextTableCell(text, bold, width));
        }
        table.AppendChild(newRow);
    }

    public static void MergeCellVertically(this TableCell cell, bool isFirst)
    {
        // use VMerge to merge cells vertically.
        var verticalMerge = new VerticalMerge()
        {
            Val = isFirst ? MergedCellValues.Restart : MergedCellValues.Continue,
        };

        if (cell.TableCellProperties == null)
        {
            // if it's the first cell, we give a restart attribute.
            // Otherwise, we need the Continue attribute.
            cell.AppendChild(new TableCellProperties(verticalMerge));
        }
        else
        {
            // Cells from BuildTextTableCell and BuildImageTableCell already carry properties, so
            // for them the merge is added to the existing element.
            cell.TableCellProperties.AppendChild(verticalMerge);
        }
    }

    public static void MergeCellHorizontally(this TableCell cell, bool isFirst)
    {
        // use HMerge to merge cells horizontally.
        var horizontalMerge = new HorizontalMerge()
        {
            Val = isFirst ? MergedCellValues.Restart : MergedCellValues.Continue
        };
        if (cell.TableCellProperties == null)
        {
            // if it's the first cell, we give a restart attribute.
            // Otherwise, we need the Continue attribute.
            cell.AppendChild(new TableCellProperties(horizontalMerge));
        }
        else
        {
            // Cells from BuildTextTableCell and BuildImageTableCell already carry properties, so
            // for them the merge is added to the existing element.
            cell.TableCellProperties.AppendChild(horizontalMerge);

        }
    }
    
    /// <summary>
    /// Adds standard formatting to a table so it conforms with DXA type formatting.
    /// </summary>
    private static void AddStandardProperties(this Table table)
    {
        // Border Size is in eighths of a point. Margins are in dxa (twentieths of a point), so 20
        // is a 1 pt padding on every side of each cell.
        table.AppendChild(new TableProperties(
            new TableBorders(
                new TopBorder { Val = BorderValues.Single, Size = 1 },
                new BottomBorder { Val = BorderValues.Single, Size = 1 },
                new LeftBorder { Val = BorderValues.Single, Size = 1 },
                new RightBorder { Val = BorderValues.Single, Size = 1 },
                new InsideHorizontalBorder { Val = BorderValues.Single, Size = 1 },
                new InsideVerticalBorder { Val = BorderValues.Single, Size = 1 }
            ),
            new TableCellMarginDefault(
                new TopMargin { Width = "20", Type = TableWidthUnitValues.Dxa },
                new StartMargin { Width = "20", Type = TableWidthUnitValues.Dxa },
                new BottomMargin { Width = "20", Type = TableWidthUnitValues.Dxa },
                new EndMargin { Width = "20", Type = TableWidthUnitValues.Dxa }
            )
        ));
    }
    
    //-----------------------
    // Image Helpers
    //-----------------------

    /// <summary>
    /// Adds image to a table cell.
    /// </summary>
    /// <param name="tableCell">The table cell to which we're adding the image.</param>
    /// <param name="imageStream">The image as a memory stream.</param>
    /// <param name="mainPart">The main part of the document (needed for the pictures).</param>
    private static void AddImageToTableCell(this TableCell tableCell, MemoryStream imageStream, MainDocumentPart mainPart)
    {
        // create image part from memory (required for the image to show up in the file)
        var imagePart = mainPart.AddImagePart(ImagePartType.Png);
        // The caller may have just written the PNG into this stream, leaving its position at the
        // end, so it is rewound before the image is read for its size.
        imageStream.Position = 0;
        
        // get image width and height.
        // https://learn.microsoft.com/en-us/dotnet/api/system.drawing.image.width?view=windowsdesktop-7.0#system-drawing-image-width
        var imageCopy = Image.FromStream(imageStream);
        var imageHeight = imageCopy.Height; // height, in pixels
        var horizontalResolution = imageCopy.HorizontalResolution; // resolution of the image as a float
        var imageWidth = imageCopy.Width; // length, in pixels
        var verticalResolution = imageCopy.VerticalResolution;
        
        // get height and width in EMUs, which is required for the image to fit into the cell properly.
        var imageHeightEmus = (long)(imageHeight / horizontalResolution * EmusPerInch);
        // Pixels divided by dots per inch gives inches, and inches times 914400 gives EMUs. For
        // example, 960 px at 96 dpi is 10 inches, or 9,144,000 EMU.
        var imageWidthEmus = (long)(imageWidth / verticalResolution * EmusPerInch);

        const int maxImageWidthEmus = 2000000;
        var imageHeightWidthRatio = (float) imageHeightEmus / imageWidthEmus;
        // Images wider than 2,000,000 EMU (about 2.19 inches) are scaled down to that width. The
        // ratio is taken first so the height shrinks by the same factor. For example, 4,000,000 x
        // 3,000,000 gives a ratio of 0.75 and becomes 2,000,000 x 1,500,000. Narrower images keep
        // their size and are never enlarged.
        if (imageWidthEmus > maxImageWidthEmus)
        {
            imageHeightEmus = (long)(maxImageWidthEmus * imageHeightWidthRatio);
            imageWidthEmus = maxImageWidthEmus;
        }
        
        // Extent and the shape's Extents are both given these EMU sizes, so the picture is drawn
        // at the scaled size rather than at its native pixel size.
        var drawing = GetInlinePicture(mainPart.GetIdOfPart(imagePart), imageWidthEmus, imageHeightEmus);
        // Reading the image moved the position again. FeedData copies from the current position,
        // so without this rewind the image part could be left empty.
        imageStream.Position = 0;
        imagePart.FeedData(imageStream);
        
        tableCell.AppendChild(new Paragraph(new Run(drawing)));
    }

    private static Drawing GetInlinePicture(string imagePartId, long width, long height)
    {
        var drawing = new Drawing();
        var inline = new Inline(
            new Extent { Cx = width, Cy = height }, // Specify image size in EMU
            new EffectExtent
            {
                LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L
            },
            new DocProperties
            {
                Id = 1U,
                Name = "Chart image"
            },
            new NonVisualGraphicFrameDrawingProperties(
                new GraphicFrameLocks { NoChangeAspect = true }
            ),
            new Graphic(
                new GraphicData(
                    new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                        new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                            new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties
                            {
                                Id = 0U, Name = "Chart image"
                            },
                            new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()
                        ),
                        new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                            new Blip(
                                new BlipExtensionList(
                                    new BlipExtension { Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}" }
                                )
                            )
                            {
                                Embed = imagePartId,
                                CompressionState =
                                    BlipCompressionValues
                                        .Print // Use print quality for better resolution
                            },
                            new Stretch(
                                new FillRectangle()
                            )
                        ),
                        new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                            new Transform2D(
                                new Offset { X = 10L, Y = 10L },
                                new Extents { Cx = width, Cy = height } // Ensuring the shape size matches the image size
                            ),
                            new PresetGeometry(new AdjustValueList())
                            {
                                Preset = ShapeTypeValues.Rectangle
                            }
                        )
                    )
                )
                {
                    Uri =
                        "http://schemas.openxmlformats.org/drawingml/2006/picture"
                }
            )
        )
        {
            DistanceFromTop = 0U,
            DistanceFromBottom = 0U,
            DistanceFromLeft = 0U,
            DistanceFromRight = 0U,
            EditId = "50D07946"
        };

        drawing.AppendChild(inline);

        return drawing;
    }

    /// <summary>
    /// Turns a string into a paragraph which is formatted with a heading style.
    /// </summary>
    /// <param name="text">The text from which we're making a heading.</param>
    /// <returns>The heading as a paragraph element.</returns>
    public static Paragraph MakeHeading(string text)
    {
        var para = new Paragraph(new Run(new Text(text)));
        
        // Add a paragraph properties element if the paragraph has none.
        if(!para.Elements<ParagraphProperties>().Any())
        {
            para.PrependChild(new ParagraphProperties());   
        }
        
        // Get the paragraph properties element of the paragraph.
        var pPr = para.ParagraphProperties;
        
        // Get the Paragraph Style ID and set it to "Heading1".
        pPr.ParagraphStyleId ??= new ParagraphStyleId();
        // This id must match the StyleId registered by AddHeadingStyleToDocument, or the paragraph
        // will not pick up that style.
        pPr.ParagraphStyleId.Val = "Heading1";
        return para;
    }
    
    /// <summary>
    /// Adds a new heading style to a document.
    /// </summary>
    /// <param name="document">The document to which to add a heading style.</param>
    public static void AddHeadingStyleToDocument(this WordprocessingDocument document)
    {
        // Each call appends another style with the id "Heading1", so this should run once per
        // document.
        var styleDefinitionsPart = document.MainDocumentPart.StyleDefinitionsPart;
        // Get access to the Styles element for this document.
        // Verify that the styles part exists.
        styleDefinitionsPart ??= AddStylesPartToDocument(document);

        // Get access to the root element of the styles part.
        Styles styles = styleDefinitionsPart.Styles;

        // Create a new paragraph style
        Style heading1Style = new Style()
        {
            Type = StyleValues.Paragraph,
            StyleId = "Heading1",
            CustomStyle = true
        };
        // Create and add the child elements (properties of the style).
        StyleName styleName1 = new StyleName() { Val = "Heading1" };
        heading1Style.Append(styleName1);

        // Create the StyleRunProperties object and specify some of the run properties.
        StyleRunProperties styleRunProperties1 = new StyleRunProperties();

        // Specify the run fonts.
        RunFonts runFonts1 = new RunFonts() { Ascii = "Calibri Light(Headings)"};
        styleRunProperties1.Append(runFonts1);
        // Font sizes are in half-points: 32 is 16 pt.
        FontSize fontSize = new FontSize() { Val = "32" };
        styleRunProperties1.Append(fontSize);

        // Hex RGB value, without a leading '#'.
        Color color1 = new Color() { Val = "2F5496" };
        styleRunProperties1.Append(color1);

        // Add the run properties to the style.
        heading1Style.Append(styleRunProperties1);

        // Add the style to the styles part.
        styles.Append(heading1Style);
    }
    
    /// <summary>
    /// Sets up styles part for a document.
    /// </summary>
    public static StyleDefinitionsPart AddStylesPartToDocument(WordprocessingDocument doc)
    {
        var stylePart = doc.MainDocumentPart.AddNewPart<StyleDefinitionsPart>();
        var root = new Styles();
        // Saving an empty Styles root gives the new part content, so StyleDefinitionsPart.Styles
        // can be used right after this returns.
        root.Save(stylePart);
        
        return stylePart;
    }
    
    //-----------------------
    // Formatting elements
    //-----------------------

    private static Paragraph BuildParagraphForTextCell(string text, bool bold)
    {
        // split by new line characters.
        var run = new Run(GetRunPropertiesForParagraph(bold));
        // Only Environment.NewLine is split on, so the separator depends on the platform. Any
        // other line ending stays inside the text.
        var hardBreakParagraphs = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        var i = 0;
        foreach(var paragraph in hardBreakParagraphs)
        {
            // do nothing for an empty string.
            if (!string.IsNullOrEmpty(paragraph))
            {
                // if this isn't the first element and we had a linebreak,
                // we add a break element.
                if (hardBreakParagraphs.Length > 1 & i > 0)
                {
                    run.AppendChild(new Break());
                }
                run.AppendChild(new Text(paragraph));
                i++;
            }
        }
        var newParagraph = new Paragraph();
        // This property builds a new element on every read. An Open XML element can have only one
        // parent, so each paragraph needs its own instance.
        newParagraph.AppendChild(ParagraphPropertiesForTextCell);
        newParagraph.AppendChild(run);
        return newParagraph;
    }

    private static ParagraphProperties ParagraphPropertiesForTextCell => new(
        new Justification { Val = JustificationValues.Center },
        new ParagraphStyleId { Val = "No Spacing" },
        new SpacingBetweenLines { Line = "240", LineRule = LineSpacingRuleValues.Auto, Before = "40", After = "40" }
    );
    
    /// <summary>
    /// Returns the properties for a formatted table cell.
    /// </summary>
    /// <param name="width">The width of the table cell. 1389 works for a 6 celled table,
    /// 2084 for a 4 celled table, and 4168 for a 2 celled table.</param>
    /// <param name="isVerticallyMerged">Whether or not the cells are vertically merged (needed for appropriate formatting).</param>
    /// <param name="verticalMergeType">If it's vertically merged, we need to indicate if this cell restarts the vertical merge or continues it.</param>
    private static TableCellProperties GetTableCellProperties(int width, bool isVerticallyMerged = false, MergedCellValues? verticalMergeType = null)
    {
        // Width is in dxa. 1389 x 6 = 8334, 2084 x 4 = 8336 and 4168 x 2 = 8336, each about 5.79
        // inches of total table width.
        var tableCellProperties = new TableCellProperties(
            new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = width.ToString(CultureInfo.InvariantCulture) },
            new TableCellVerticalAlignment { Val = TableVerticalAlignmentValues.Center }
        );
        if (isVerticallyMerged)
        {
            // A null verticalMergeType writes a vMerge with no value.
            tableCellProperties.VerticalMerge = new VerticalMerge()
            {
                Val = verticalMergeType
            };
        };
        return tableCellProperties;
    }

    private static RunProperties GetRunPropertiesForParagraph(bool bold)
    {
        // 18 half-points is a 9 pt font for table text.
        return GetRunPropertiesForParagraph(bold, 18);
    }

    private static RunProperties GetRunPropertiesForParagraph(bool bold, int fontSize)
    {
        return new RunProperties(
            new FontSize { Val = fontSize.ToString() },
            new RunFonts { Ascii = "Times New Roman" },
            new Bold { Val = OnOffValue.FromBoolean(bold) }
        );
    }
    
    public static void CreateFooter(MainDocumentPart mainPart, string footerText, string footerId)
    {
        // Create a new footer part
        var newFooter = new Footer();
        var newRun = new Run();
        newRun.AppendChild(new RunProperties(
            new Italic(),
            new FontSize() { Val = new StringValue("16") },
            new RunFonts { Ascii = "Times New Roman" }
        ));
        
        newRun.AppendChild(new Text(footerText));
        var newParagraph = new Paragraph();
        newParagraph.AppendChild(newRun);
        newFooter.AppendChild(newParagraph);

        // footerId becomes the relationship id of the new part and is also the id the footer
        // reference points at, so the two must stay the same string.
        var footerPart = mainPart.AddNewPart<FooterPart>(footerId);
        footerPart.Footer = newFooter;

        // Check if the sectionProps is null.
        var sectionProps = mainPart.Document.Body.Descendants<SectionProperties>().FirstOrDefault();
        // A body with no section properties gets one appended at its end, so the footer reference
        // applies to the last section. When one exists, the first found in document order is used.
        if (sectionProps == null)
        {
            // Create the section properties and add it to the document.
            sectionProps = new SectionProperties();
            mainPart.Document.Body.Append(sectionProps);
        }
        
        // Set the reference Id of the footer part and add it to the section properties.
        var footerReference = new FooterReference() { Type = HeaderFooterValues.Default, Id = footerId };
        // Inserting at index 0 puts the footer reference ahead of any existing section settings
        // such as page size, the order in which the schema expects them.
        sectionProps.InsertAt(footerReference, 0);
    }
}
