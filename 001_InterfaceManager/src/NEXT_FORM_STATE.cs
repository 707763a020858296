/*
 * Lists eight named states, with EXIT as the default zero value.
 */
namespace InterfaceManager {
    public enum NEXT_FORM_STATE {
        EXIT,
        MAIN,
        TEMPLSTORE,
        IMGSTORE,
        TEMPLPRINT,
        QUEUES,
        PRINTERS,
        JOBPRINT
    }
}
