namespace HMITicket.Business;

/// <summary>
/// How a card's text is read by the hub: decimal card number or OCR text.
/// </summary>
public enum TipoLeituraCartoes
{
    CARTAO_DEC,
    CARTAO_OCR
}

/// <summary>
/// Direction of an access.
/// </summary>
public enum AcessoTipos
{
    Entrada,
    Saida,
    Indefinido
}
