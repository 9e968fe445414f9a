using System;

namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// Payload of a PASS_REQ message: the AuthType byte followed by the password bytes as given
    /// (the caller ends them with a zero byte).
    /// </summary>
    public class AuthReqData
    {
        public byte Req { get; set; }
        public byte[] Password { get; set; }

        public AuthReqData()
        { }

        public AuthReqData(byte req, byte[] password)
        {
            Req = req;
            Password = password;
        }

        public byte[] ToByteArray()
        {
            var data = new byte[1 + Password.Length];
            data[0] = Req;
            Array.Copy(Password, 0, data, 1, Password.Length);
            return data;
        }

        public void FromByteArray(byte[] data)
        {
            Req = data[0];
            Password = new byte[data.Length - 1];
            Array.Copy(data, 1, Password, 0, Password.Length);
        }
    }
}
