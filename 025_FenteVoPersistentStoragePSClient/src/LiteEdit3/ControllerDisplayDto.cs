namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Controller displays that graphic fonts are made for (GraphicFontDto.SuppDisplays).
    /// </summary>
    public enum ControllerDisplayDto
    {
        Big4_LCD_Edit = 1
    }
}
