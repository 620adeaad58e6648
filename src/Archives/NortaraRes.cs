using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Archives;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal class NortaraRes
{
    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal static ResourceManager ResourceManager
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        get
        {
            ResourceManager resourceManager;
            if (object.ReferenceEquals(NortaraRes.resourceMan, null))
            {
                resourceManager = new ResourceManager("nortara.NortaraRes", typeof(NortaraRes).Assembly);
                NortaraRes.resourceMan = resourceManager;
            }
            ResourceManager result = NortaraRes.resourceMan;
            return result;
        }
    }

    internal static CultureInfo Culture
    {
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        get
        {
            CultureInfo result = NortaraRes.resourceCulture;
            return result;
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        set
        {
            NortaraRes.resourceCulture = value;
        }
    }

    internal static string AdCaption => NortaraRes.ResourceManager.GetString("AdCaption", NortaraRes.resourceCulture);

    internal static string AdCopyrightLabel => NortaraRes.ResourceManager.GetString("AdCopyrightLabel", NortaraRes.resourceCulture);

    internal static string AdMailLabel => NortaraRes.ResourceManager.GetString("AdMailLabel", NortaraRes.resourceCulture);

    internal static string AdNameLabel => NortaraRes.ResourceManager.GetString("AdNameLabel", NortaraRes.resourceCulture);

    internal static string AdOkButton => NortaraRes.ResourceManager.GetString("AdOkButton", NortaraRes.resourceCulture);

    internal static string BhdidBytesPerSectorLabel => NortaraRes.ResourceManager.GetString("BhdidBytesPerSectorLabel", NortaraRes.resourceCulture);

    internal static string BhdidCaption => NortaraRes.ResourceManager.GetString("BhdidCaption", NortaraRes.resourceCulture);

    internal static string BhdidHeadLabel => NortaraRes.ResourceManager.GetString("BhdidHeadLabel", NortaraRes.resourceCulture);

    internal static string BhdidOffsetLabel => NortaraRes.ResourceManager.GetString("BhdidOffsetLabel", NortaraRes.resourceCulture);

    internal static string BhdidSectorLabel => NortaraRes.ResourceManager.GetString("BhdidSectorLabel", NortaraRes.resourceCulture);

    internal static string BhdidSectorNumLabel => NortaraRes.ResourceManager.GetString("BhdidSectorNumLabel", NortaraRes.resourceCulture);

    internal static string CancelButton => NortaraRes.ResourceManager.GetString("CancelButton", NortaraRes.resourceCulture);

    internal static string ComBeginProcessMessage => NortaraRes.ResourceManager.GetString("ComBeginProcessMessage", NortaraRes.resourceCulture);

    internal static string ComProcessCancelMessage => NortaraRes.ResourceManager.GetString("ComProcessCancelMessage", NortaraRes.resourceCulture);

    internal static string ComProcessFailureMessage => NortaraRes.ResourceManager.GetString("ComProcessFailureMessage", NortaraRes.resourceCulture);

    internal static string ComProcessSuccessMessage => NortaraRes.ResourceManager.GetString("ComProcessSuccessMessage", NortaraRes.resourceCulture);

    internal static string EdDtdMessage => NortaraRes.ResourceManager.GetString("EdDtdMessage", NortaraRes.resourceCulture);

    internal static string EdDtfMessage => NortaraRes.ResourceManager.GetString("EdDtfMessage", NortaraRes.resourceCulture);

    internal static string EdFtdMessage => NortaraRes.ResourceManager.GetString("EdFtdMessage", NortaraRes.resourceCulture);

    internal static string EdFtfMessage => NortaraRes.ResourceManager.GetString("EdFtfMessage", NortaraRes.resourceCulture);

    internal static Icon LargeFileIcon => (Icon) NortaraRes.ResourceManager.GetObject("LargeFileIcon", NortaraRes.resourceCulture);

    internal static Icon LargeFloppyIcon => (Icon) NortaraRes.ResourceManager.GetObject("LargeFloppyIcon", NortaraRes.resourceCulture);

    internal static Icon LargeFolCloseIcon => (Icon) NortaraRes.ResourceManager.GetObject("LargeFolCloseIcon", NortaraRes.resourceCulture);

    internal static Icon LargeFolOpenIcon => (Icon) NortaraRes.ResourceManager.GetObject("LargeFolOpenIcon", NortaraRes.resourceCulture);

    internal static Icon LargeHardDiskIcon => (Icon) NortaraRes.ResourceManager.GetObject("LargeHardDiskIcon", NortaraRes.resourceCulture);

    internal static Bitmap NortaraBitmap => (Bitmap) NortaraRes.ResourceManager.GetObject("NortaraBitmap", NortaraRes.resourceCulture);

    internal static Icon NortaraIcon => (Icon) NortaraRes.ResourceManager.GetObject("NortaraIcon", NortaraRes.resourceCulture);

    internal static string NmFileFilter => NortaraRes.ResourceManager.GetString("NmFileFilter", NortaraRes.resourceCulture);

    internal static string NmMenuAbout => NortaraRes.ResourceManager.GetString("NmMenuAbout", NortaraRes.resourceCulture);

    internal static string NmMenuClose => NortaraRes.ResourceManager.GetString("NmMenuClose", NortaraRes.resourceCulture);

    internal static string NmMenuDisk => NortaraRes.ResourceManager.GetString("NmMenuDisk", NortaraRes.resourceCulture);

    internal static string NmMenuExit => NortaraRes.ResourceManager.GetString("NmMenuExit", NortaraRes.resourceCulture);

    internal static string NmMenuExtract => NortaraRes.ResourceManager.GetString("NmMenuExtract", NortaraRes.resourceCulture);

    internal static string NmMenuFile => NortaraRes.ResourceManager.GetString("NmMenuFile", NortaraRes.resourceCulture);

    internal static string NmMenuHelp => NortaraRes.ResourceManager.GetString("NmMenuHelp", NortaraRes.resourceCulture);

    internal static string NmMenuOpen => NortaraRes.ResourceManager.GetString("NmMenuOpen", NortaraRes.resourceCulture);

    internal static string NmMessage1 => NortaraRes.ResourceManager.GetString("NmMessage1", NortaraRes.resourceCulture);

    internal static string NmMessage2 => NortaraRes.ResourceManager.GetString("NmMessage2", NortaraRes.resourceCulture);

    internal static string NmMessage3 => NortaraRes.ResourceManager.GetString("NmMessage3", NortaraRes.resourceCulture);

    internal static string NmMessage4 => NortaraRes.ResourceManager.GetString("NmMessage4", NortaraRes.resourceCulture);

    internal static string NmMessage5 => NortaraRes.ResourceManager.GetString("NmMessage5", NortaraRes.resourceCulture);

    internal static string NmMessage6 => NortaraRes.ResourceManager.GetString("NmMessage6", NortaraRes.resourceCulture);

    internal static string NmName => NortaraRes.ResourceManager.GetString("NmName", NortaraRes.resourceCulture);

    internal static string NmSize => NortaraRes.ResourceManager.GetString("NmSize", NortaraRes.resourceCulture);

    internal static string NmSizeFormat => NortaraRes.ResourceManager.GetString("NmSizeFormat", NortaraRes.resourceCulture);

    internal static string NmUpdateDate => NortaraRes.ResourceManager.GetString("NmUpdateDate", NortaraRes.resourceCulture);

    internal static string OkButton => NortaraRes.ResourceManager.GetString("OkButton", NortaraRes.resourceCulture);

    internal static string PdCancelButton => NortaraRes.ResourceManager.GetString("PdCancelButton", NortaraRes.resourceCulture);

    internal static string PdCaption => NortaraRes.ResourceManager.GetString("PdCaption", NortaraRes.resourceCulture);

    internal static Icon SmallFileIcon => (Icon) NortaraRes.ResourceManager.GetObject("SmallFileIcon", NortaraRes.resourceCulture);

    internal static Icon SmallFloppyIcon => (Icon) NortaraRes.ResourceManager.GetObject("SmallFloppyIcon", NortaraRes.resourceCulture);

    internal static Icon SmallFolCloseIcon => (Icon) NortaraRes.ResourceManager.GetObject("SmallFolCloseIcon", NortaraRes.resourceCulture);

    internal static Icon SmallFolOpenIcon => (Icon) NortaraRes.ResourceManager.GetObject("SmallFolOpenIcon", NortaraRes.resourceCulture);

    internal static Icon SmallHardDiskIcon => (Icon) NortaraRes.ResourceManager.GetObject("SmallHardDiskIcon", NortaraRes.resourceCulture);

    internal static string SuMessage1 => NortaraRes.ResourceManager.GetString("SuMessage1", NortaraRes.resourceCulture);

    internal static string SuMessage2 => NortaraRes.ResourceManager.GetString("SuMessage2", NortaraRes.resourceCulture);

    internal static string SuMessage3 => NortaraRes.ResourceManager.GetString("SuMessage3", NortaraRes.resourceCulture);

    internal static string VbsfdCancelButton => NortaraRes.ResourceManager.GetString("VbsfdCancelButton", NortaraRes.resourceCulture);

    internal static string VbsfdOkButton => NortaraRes.ResourceManager.GetString("VbsfdOkButton", NortaraRes.resourceCulture);

    internal static string VbsfdOkTitle => NortaraRes.ResourceManager.GetString("VbsfdOkTitle", NortaraRes.resourceCulture);

    internal static string YndMessageLabel => NortaraRes.ResourceManager.GetString("YndMessageLabel", NortaraRes.resourceCulture);

    internal static string YndNoButton => NortaraRes.ResourceManager.GetString("YndNoButton", NortaraRes.resourceCulture);

    internal static string YndYesButton => NortaraRes.ResourceManager.GetString("YndYesButton", NortaraRes.resourceCulture);

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    private protected NortaraRes()
    {
    }
}
