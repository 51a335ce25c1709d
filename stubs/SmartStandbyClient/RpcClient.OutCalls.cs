// Part of the SmartStandbyClient.RpcClient stand-in: 003 was written against a version of the native wrapper whose
// getters hand their value back through out, where 013's take ref. These forward the out form to the ref form (an
// extension method, in the global namespace so 003's fully qualified calls find it).
public static class SmartStandbyClientOutCalls
{
    public static int ClientGetSmartStandbyEnabled(this SmartStandbyClient.RpcClient client, out bool value)
    {
        value = false;
        return client.ClientGetSmartStandbyEnabled(ref value);
    }

    public static int ClientIsAutonomic(this SmartStandbyClient.RpcClient client, out bool value)
    {
        value = false;
        return client.ClientIsAutonomic(ref value);
    }

    public static int ClientGetActiveStartEnd(this SmartStandbyClient.RpcClient client, out string value)
    {
        value = null;
        return client.ClientGetActiveStartEnd(ref value);
    }

    public static int ClientGetDaysOfWeekOff(this SmartStandbyClient.RpcClient client, out int value)
    {
        value = 0;
        return client.ClientGetDaysOfWeekOff(ref value);
    }
}
