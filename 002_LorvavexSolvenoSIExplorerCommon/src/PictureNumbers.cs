namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum PictureNumbers
    {// Icon/Bitmap indices for the toolbar
        PIC_FOLDER_COLOR = 0, //         WorkingDirColor         0;
        PIC_TURQUOISE = 161, //         CloseWorkingDirColor    161;
        PIC_MAGENTA = 107, //         EditorWindowColor       107;
        PIC_RED = 141, //         LockColor               141;
        PIC_BLUE = 37, //         ClosedColor             37;
        PIC_YELLOW = 166, //         UnlockColor             166;
        PIC_GREEN = 79, //         IdentifyColor           79;
        PIC_BLACK = 35, //         BlackColor              35;
        PIC_LTGRN = 96, //         LightGreenColor         96;
        PIC_PURPLE = 140, //         PurpleColor             140;
        PIC_NONE = -1, // No colour
        CadetBlueMedium = 41, //     KnownColor.CadetBlue        41;
        LightSeaGreen = 99, //       KnownColor.LightSeaGreen    99;
        LightGreenDark = PIC_LTGRN, // same as PIC_LTGRN: KnownColor.LightGreen 96;
        PaleGreen = 131, //          KnownColor.PaleGreen        131;
        IndianRedLight = 83, //      KnownColor.IndianRed        83;
        HotPink = 82, //             KnownColor.HotPink          82;
        MediumPurple = 112 //        KnownColor.MediumPurple     112;

    }
}
