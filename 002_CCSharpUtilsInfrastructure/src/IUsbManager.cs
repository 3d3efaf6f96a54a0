/*
 * Contract for listing supported disks and getting a fresh full list when devices change.
 */
using System;
using System.Collections.Generic;

namespace CCSharpUtils.Infrastructure
{
    public interface IUsbManager
    {
        event Action<IList<UsbData>> DeviceChanged;
        IList<UsbData> GetDeviceList();
        IList<UsbData> GetSingleDeviceList();
    }
}
