/*
 * Sends the client an error code followed by a list of mail entries. The layout is an optional
 * big-endian message ID, the code, a four-byte big-endian count, then each entry as a nested
 * message. GetLength adds up the same parts Save writes. Load reads them back in that order into a
 * freshly cleared list.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using XDR;
using Translator = XDR.Translator;
using PangYa_LINEPANGPANG_V2;

public sealed class XXP_LINEPANGPANG_V2_MailListToC : XDR.IMessage
{
    public const int nMsgID = 136226714;

    private bool bSubMessageFlag;

    public int errCode;
    public List<PangYa_LINEPANGPANG_V2_MailInfo> mailList = new List<PangYa_LINEPANGPANG_V2_MailInfo>();

    public XXP_LINEPANGPANG_V2_MailListToC()
    {
        bSubMessageFlag = false;
    }

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()    
    {
        return "XXP_LINEPANGPANG_V2_MailListToC";
    }

    public override int GetLength()
    {
        int nLength = 0;

        if (!bSubMessageFlag)
        {
            nLength += Translator.Serializer.GetIntLength(nMsgID);
        }

        nLength += Translator.Serializer.GetIntLength(errCode);

        // The count takes four bytes because Save writes it as a raw int, and each entry then adds
        // its own nested length. With the flag set, the total is the errCode size plus 4 plus the
        // entries' lengths.
        nLength += 4;
        foreach (PangYa_LINEPANGPANG_V2_MailInfo elem in mailList)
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

        foreach (PangYa_LINEPANGPANG_V2_MailInfo elem in mailList)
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
                throw new XDRException("XXP_LINEPANGPANG_V2_MailListToC.Load() - Invalid message identifier");
            }
        }
        errCode = Translator.Serializer.LoadInt(stream);

        // Clearing happens after errCode is read, so a failed ID check leaves both fields as they
        // were. If an entry throws part way through, the list keeps the entries read so far.
        mailList.Clear();
        int nLengthmailList = IPAddress.NetworkToHostOrder(stream.ReadInt32());

        for (int i = 0; i < nLengthmailList; ++i)
        {
            PangYa_LINEPANGPANG_V2_MailInfo elem = new PangYa_LINEPANGPANG_V2_MailInfo();
            Translator.Serializer.LoadMessage(stream, elem);
            mailList.Add(elem);
        }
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
