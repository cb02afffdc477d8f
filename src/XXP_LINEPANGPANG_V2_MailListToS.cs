/*
 * Requests the mail list for one user with a long user number. A big-endian message ID comes
 * before it unless the sub-message flag is set. GetLength, Save and Load handle the ID the same
 * way, so the length matches the bytes written.
 */
using System.IO;
using System.Net;
using XDR;
using Translator = XDR.Translator;

public sealed class XXP_LINEPANGPANG_V2_MailListToS : XDR.IMessage
{
    public const int nMsgID = 266728490;

    private bool bSubMessageFlag;

    public long userNo;

    public XXP_LINEPANGPANG_V2_MailListToS()
    {
        bSubMessageFlag = false;
    }

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()    
    {
        return "XXP_LINEPANGPANG_V2_MailListToS";
    }

    public override int GetLength()
    {
        int nLength = 0;

        // Counting the ID only when Save writes it keeps this total equal to Save's output in both
        // flag states.
        if (!bSubMessageFlag)
        {
            nLength += Translator.Serializer.GetIntLength(nMsgID);
        }

        nLength += Translator.Serializer.GetLongLength(userNo);

        return nLength;
    }

    public override void Save(BinaryWriter stream)
    {
        if (!bSubMessageFlag)
        {
            stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
        }

        Translator.Serializer.SaveLong(stream, userNo);
    }
            
    public override void Load(BinaryReader stream)
    {
        if (!bSubMessageFlag)
        {
            // The ID is read as a big-endian int to match Save's HostToNetworkOrder write; any
            // other value throws before userNo is loaded.
            int nMessageIdFromStream = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            if (nMessageIdFromStream != nMsgID)
            {
                throw new XDRException("XXP_LINEPANGPANG_V2_MailListToS.Load() - Invalid message identifier");
            }
        }
        userNo = Translator.Serializer.LoadLong(stream);
    }

    public override void SetSubMessageFlag(bool bSubMessageFlag)
    {
        this.bSubMessageFlag = bSubMessageFlag;
    }

    public override bool GetSubMessageFlag()
    {
        return bSubMessageFlag;
    }
}
