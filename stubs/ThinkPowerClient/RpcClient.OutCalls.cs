// Part of the ThinkPowerClient.RpcClient stand-in: 003 was written against a version of the native wrapper whose
// getters hand their value back through out, where 013's take ref. These forward the out form to the ref form (an
// extension method, in the global namespace so 003's fully qualified calls find it).
public static class ThinkPowerClientOutCalls
{
    public static int ClientIsEasyResumeCapable(this ThinkPowerClient.RpcClient client, out bool value)
    {
        value = false;
        return client.ClientIsEasyResumeCapable(ref value);
    }

    public static int ClientGetEasyResumeEnabled(this ThinkPowerClient.RpcClient client, out bool value)
    {
        value = false;
        return client.ClientGetEasyResumeEnabled(ref value);
    }

    public static int ClientGetEasyResumeLockTimeout(this ThinkPowerClient.RpcClient client, out int value)
    {
        value = 0;
        return client.ClientGetEasyResumeLockTimeout(ref value);
    }

    public static int ClientIsAlwaysOnUsbCapable(this ThinkPowerClient.RpcClient client, out bool value)
    {
        value = false;
        return client.ClientIsAlwaysOnUsbCapable(ref value);
    }

    public static int ClientGetAlwaysOnUSBValue(this ThinkPowerClient.RpcClient client, out int value)
    {
        value = 0;
        return client.ClientGetAlwaysOnUSBValue(ref value);
    }

    public static int ClientIntelligentCoolingType(this ThinkPowerClient.RpcClient client, out int value)
    {
        value = 0;
        return client.ClientIntelligentCoolingType(ref value);
    }
}
