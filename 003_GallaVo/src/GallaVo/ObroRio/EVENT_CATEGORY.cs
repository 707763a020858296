/*
 * Event categories. All is 0 and therefore the default; the other fourteen members are numbered 1
 * to 14.
 */
namespace GallaVo.ObroRio
{
    public enum EVENT_CATEGORY
    {
        All,
        Printer,
        User,
        Maintenance,
        PrinterGroup,
        Tool,
        Queue,
        Media,
        Card,
        Admin,
        AlertContact,
        Configuration,
        Image,
        Template,
        Job
    };
}
