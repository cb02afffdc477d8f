/*
 * Packs one mail's mailID, mailType, friendUserNo, friendNick and photoURL into XDR bytes and
 * back. Its length depends on the two strings, each written as a 4-byte byte count plus UTF-8
 * bytes. GetLength, Save and Load visit the fields in one fixed order, after the ID when the
 * sub-message flag is clear.
 */
using System.IO;
using System.Net;
using XDR;
using Translator = XDR.Translator;

namespace PangYa_LINEPANGPANG_V2;

public sealed class PangYa_LINEPANGPANG_V2_MailInfo : XDR.IMessage
{
    public const int nMsgID = 127777082;

    private bool bSubMessageFlag;

    public long mailID;
    public sbyte mailType;
    public long friendUserNo;
    public string friendNick;
    public string photoURL;

    public PangYa_LINEPANGPANG_V2_MailInfo()
    {
        bSubMessageFlag = false;
    }

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()    
    {
        return "PangYa_LINEPANGPANG_V2_MailInfo";
    }

    /// <summary>
    /// With friendNick "Bo" and photoURL null the size is 4 + 8 + 1 + 8 + (4 + 2) + (4 + 0) = 31
    /// bytes, or 27 as a sub-message.
    /// </summary>
    public override int GetLength()
    {
        int nLength = 0;

        if (!bSubMessageFlag)
        {
            nLength += Translator.Serializer.GetIntLength(nMsgID);
        }

        nLength += Translator.Serializer.GetLongLength(mailID);

        nLength += Translator.Serializer.GetSByteLength(mailType);

        nLength += Translator.Serializer.GetLongLength(friendUserNo);

        nLength += Translator.Serializer.GetStringLength(friendNick, "utf-8");

        nLength += Translator.Serializer.GetStringLength(photoURL, "utf-8");

        return nLength;
    }

    public override void Save(BinaryWriter stream)
    {
        if (!bSubMessageFlag)
        {
            stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
        }

        Translator.Serializer.SaveLong(stream, mailID);

        Translator.Serializer.SaveSByte(stream, mailType);

        Translator.Serializer.SaveLong(stream, friendUserNo);

        Translator.Serializer.SaveString(stream, friendNick, "utf-8");

        Translator.Serializer.SaveString(stream, photoURL, "utf-8");
    }
            
    /// <summary>
    /// A null string written by Save comes back from Load as an empty string, because both are
    /// written as a zero count.
    /// </summary>
    public override void Load(BinaryReader stream)
    {
        if (!bSubMessageFlag)
        {
            int nMessageIdFromStream = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            if (nMessageIdFromStream != nMsgID)
            {
                throw new XDRException("PangYa_LINEPANGPANG_V2_MailInfo.Load() - Invalid message identifier");
            }
        }
        mailID = Translator.Serializer.LoadLong(stream);

        // mailType is a signed byte, so the values it can carry run from -128 to 127.
        mailType = Translator.Serializer.LoadSByte(stream);

        friendUserNo = Translator.Serializer.LoadLong(stream);

        friendNick = Translator.Serializer.LoadString(stream, "utf-8");

        photoURL = Translator.Serializer.LoadString(stream, "utf-8");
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
