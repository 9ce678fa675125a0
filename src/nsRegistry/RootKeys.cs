/*
 * Maps the four registry root keys to their Win32 predefined handle values.
 */
using System.Security.Permissions;
using Microsoft.Win32;

namespace nsRegistry
{
    internal enum RootKeys : uint
    {
        ClassesRoot = 0x80000000,
        CurrentUser = 0x80000001,
        LocalMachine = 0x80000002,
        Users = 0x80000003
    }
}
