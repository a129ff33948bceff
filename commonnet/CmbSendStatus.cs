namespace commonnet
{
    /// <summary>
    /// How sending a CMB to a printer ended.
    /// </summary>
    public enum CmbSendStatus
    {
        cmbSend_OK,
        cmbSend_Cantconnect,
        cmbSend_Cancel,
        cmbSend_Fail
    }
}
