/*
 * Sort column for DALCard.dsCardList; each member picks one ORDER BY clause there.
 */
namespace GallaVo.ObroRio
{
    public enum CARD_ORDER_BY
    {
        CardType,
        Descr,
        CardID
    }
}
