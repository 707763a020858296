/*
 * Holds a device's identity strings: firmware and component versions, serial numbers, model,
 * vendor, oemCode and mac.
 */
namespace GallaVo.ObroRio
{
    public struct DEVICE_INFO
    {
        public string fwVersion;
        public string headSerialNumber;
        public string heaterVersion;
        public string mac;
        public string mediaVersion;
        public string model;
        public string oemCode;
        public string serialNumber;
        public string vendor;
        public string zmotifVersion;
    }
}
