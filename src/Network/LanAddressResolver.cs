/*
 * Finds an IPv4 address for this machine to display in place of a loopback address. IsLoopback
 * treats blank input and three exact literals as loopback. TryGetLocalIPv4 walks the interfaces
 * that are up and skips loopback and tunnel types. It returns the first IPv4 address that is
 * neither loopback nor link-local and belongs to an adapter that LooksVirtual does not flag.
 * Addresses on flagged adapters count only as a fallback, used when nothing else qualifies.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CallaDex.Network
{
    /// <summary>
    /// 루프백 주소 대신 보여 줄 이 기기의 LAN IPv4 주소를 찾는다.
    /// </summary>
    public static class LanAddressResolver
    {
        /// <summary>
        /// 비었거나 <c>127.0.0.1</c>·<c>localhost</c>·<c>0.0.0.0</c>이면 true.
        /// </summary>
        public static bool IsLoopback(string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return true;
            var trimmed = address.Trim();
            return trimmed == "127.0.0.1" || trimmed == "localhost" || trimmed == "0.0.0.0";
        }

        /// <summary>
        /// 가상 어댑터가 아닌 첫 IPv4 주소를 고르고, 없으면 가상 어댑터의 주소를 쓴다.
        /// 루프백·터널·링크 로컬 주소는 뺀다.
        /// </summary>
        public static bool TryGetLocalIPv4(out string address)
        {
            address = null;
            string fallback = null;

            try
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up) continue;
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    // 터널 어댑터는 건너뛴다.
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel) continue;

                    // Flagged adapters are still scanned, so one of their addresses can become the
                    // fallback.
                    var virtualAdapter = LooksVirtual(nic);

                    foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (unicast.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                        if (IPAddress.IsLoopback(unicast.Address)) continue;

                        var text = unicast.Address.ToString();
                        // Addresses that start with 169.254 are self-assigned and skipped.
                        if (text.StartsWith("169.254.")) continue; // 링크 로컬 자동 구성

                        // The first qualifying address on an unflagged adapter wins, so interface
                        // order decides the result.
                        if (!virtualAdapter)
                        {
                            address = text;
                            return true;
                        }
                        // Only the first flagged address is kept.
                        if (fallback == null) fallback = text;
                    }
                }
            }
            catch (NetworkInformationException)
            {
                // 확인하지 못하면 그때까지 찾은 주소로 끝낸다.
            }

            // This is reached when no unflagged address was found, including after the exception
            // above, and it returns false only if no fallback exists either.
            address = fallback;
            return address != null;
        }

        private static bool LooksVirtual(NetworkInterface nic)
        {
            // Name and description are lowercased together so the lowercase hints match in any
            // case, for example "vEthernet (WSL)" matches "vethernet".
            var name = (nic.Name + " " + nic.Description).ToLowerInvariant();
            foreach (var hint in VirtualAdapterHints)
            {
                if (name.Contains(hint)) return true;
            }
            return false;
        }

        private static readonly string[] VirtualAdapterHints =
        {
            "virtual", "vmware", "hyper-v", "vethernet", "wsl", "loopback", "tap", "tunnel"
        };
    }
}
