/*
 * Carries one job's copy counts, error code and per-component status strings as mutable public
 * fields with no logic.
 */
namespace EVVIFEN
{
    class JobStatusStruct
    {
        public int copiesCompleted;
        public int copiesRequested;
        public int errorCode;
        public string cardPosition;
        public string contactStatus;
        public string contactlessStatus;
        public string magStatus;
        public string printingStatus;
        public string uuidJob;
    }
}
