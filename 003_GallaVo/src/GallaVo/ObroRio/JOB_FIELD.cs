/*
 * Job field names, from QueueID through the card options to the four status dates, numbered from
 * 0.
 */
namespace GallaVo.ObroRio
{
    public enum JOB_FIELD
    {
        QueueID,
        JobPriority,
        SenderUUID,
        DeleteAfter,
        CardType,
        Source,
        Destination,
        Thickness,
        Copies,
        Sides,
        Mag,
        Contact,
        Contactless,
        ReceivedDate,
        StartDate,
        CompleteDate,
        DeleteDate,
        StatusDate
    }
}
