namespace QUADEBEX.Data {
    /// <summary>
    /// Device and method values of the 8402 field. The member name is the value written.
    /// </summary>
    public enum DeviceValues { EKG04 };
}
