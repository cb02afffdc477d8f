/*
 * Serializes a message holding an error code and a list of mail records to and from a binary
 * stream. Save writes the message ID (unless this is a sub-message), the error code, a count, then
 * each record through the shared serializer. Load reads the same sequence back and rejects a
 * mismatched ID. GetLength follows Save's layout field by field, so a change to one needs the same
 * change in the other.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using XDR;

public sealed class XXP_TELRERO_MailListToC : XDR.IMessage
{
    public const int nMsgID = 212275610;

    /// <summary>
    /// When true, the message is nested inside another, and the ID is not written, read or counted
    /// in the length.
    /// </summary>
    private bool bSubMessageFlag;

    public int errCode;
    public List<XXP_TELRERO_MailInfo> mailList = new List<XXP_TELRERO_MailInfo>();

    public XXP_TELRERO_MailListToC()
    {
        bSubMessageFlag = false;
    }

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()    
    {
        return "XXP_TELRERO_MailListToC";
    }

    public override int GetLength()
    {
        int nLength = 0;

        if (!bSubMessageFlag)
        {
            nLength += Translator.Serializer.GetIntLength(nMsgID);
        }

        nLength += Translator.Serializer.GetIntLength(errCode);

        // Four bytes for the element count, which Save writes as a raw Int32.
        nLength += 4;
        foreach (XXP_TELRERO_MailInfo elem in mailList)
        {
            nLength += Translator.Serializer.GetMessageLength(elem);
        }

        return nLength;
    }

    public override void Save(BinaryWriter stream)
    {
        if (!bSubMessageFlag)
        {
            stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
        }

        Translator.Serializer.SaveInt(stream, errCode);

        stream.Write(IPAddress.HostToNetworkOrder(mailList.Count));

        foreach (XXP_TELRERO_MailInfo elem in mailList)
        {
            Translator.Serializer.SaveMessage(stream, elem);
        }
    }
            
    public override void Load(BinaryReader stream)
    {
        if (!bSubMessageFlag)
        {
            int nMessageIdFromStream = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            if (nMessageIdFromStream != nMsgID)
            {
                throw new XDRException("XXP_TELRERO_MailListToC.Load() - Invalid message identifier");
            }
        }
        errCode = Translator.Serializer.LoadInt(stream);

        // Clearing first makes a reused instance hold only the loaded records; a zero or negative
        // count leaves the list empty because the loop never runs.
        mailList.Clear();
        int nLengthmailList = IPAddress.NetworkToHostOrder(stream.ReadInt32());

        for (int i = 0; i < nLengthmailList; ++i)
        {
            XXP_TELRERO_MailInfo elem = new XXP_TELRERO_MailInfo();
            Translator.Serializer.LoadMessage(stream, elem);
            mailList.Add(elem);
        }
    }

    /// <summary>
    /// Set this before calling GetLength, Save or Load so that all three agree on whether the ID is
    /// present.
    /// </summary>
    public override void SetSubMessageFlag(bool bSubMessageFlag)
    {
        this.bSubMessageFlag = bSubMessageFlag;
    }

    public override bool GetSubMessageFlag()
    {
        return bSubMessageFlag;
    }
}
