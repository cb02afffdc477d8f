/*
 * Holds userNo, mailIndex and mailID and turns them into XDR bytes and back. GetLength, Save and
 * Load walk the same fields in the same order, so a stream written by Save is read back by Load.
 * The 4-byte big-endian ID leads the fields unless the sub-message flag is set.
 */
using System.Net;
using XDR;
using XDR.Translator;

namespace PangYa_LINEPANGPANG_V3;

public sealed class PangYa_LINEPANGPANG_GiveHPInMailBoxToS_2 : XDR.IMessage {
    public const int nMsgID = 87692026;
    private bool bSubMessageFlag;
    
    public long userNo;
    
    public uint mailIndex;
    
    public long mailID;
    
    public PangYa_LINEPANGPANG_GiveHPInMailBoxToS_2() {
        this.bSubMessageFlag = false;
    }
    
    public override int GetID() {
        return nMsgID;
    }
    
    public override string GetName() {
        return "PangYa_LINEPANGPANG_GiveHPInMailBoxToS_2";
    }
    
    /// <summary>
    /// Counts 4 for the ID, 8 for userNo, 4 for mailIndex and 8 for mailID. That makes 24 bytes
    /// alone and 20 inside a parent message.
    /// </summary>
    public override int GetLength() {
        int nSize = 0;
        if ( !bSubMessageFlag ) {
            nSize += Serializer.GetIntLength(nMsgID);
        }
        nSize += XDR.Translator.Serializer.GetLongLength(this.userNo);
        nSize += XDR.Translator.Serializer.GetUIntLength(this.mailIndex);
        nSize += XDR.Translator.Serializer.GetLongLength(this.mailID);
        return nSize;
    }
    
    public override void Save(System.IO.BinaryWriter stream) {
        if ( !bSubMessageFlag ) {
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
        }
        XDR.Translator.Serializer.SaveLong(stream, this.userNo);
        XDR.Translator.Serializer.SaveUInt(stream, this.mailIndex);
        XDR.Translator.Serializer.SaveLong(stream, this.mailID);
    }
    
    /// <summary>
    /// Reads the ID again even after Registry.Load has peeked it, because Registry rewinds four
    /// bytes before calling here. A mismatch throws before any field changes.
    /// </summary>
    public override void Load(System.IO.BinaryReader stream) {
        if ( !bSubMessageFlag ) {
            int msgID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            if ( msgID != nMsgID ) {
                throw new XDR.XDRException("PangYa_LINEPANGPANG_GiveHPInMailBoxToS_2.Load() - Invalid message identifier");
            }
        }
        this.userNo = XDR.Translator.Serializer.LoadLong(stream);
        this.mailIndex = XDR.Translator.Serializer.LoadUInt(stream);
        this.mailID = XDR.Translator.Serializer.LoadLong(stream);
    }
    
    public override void SetSubMessageFlag(bool bSubMessageFlag) {
        this.bSubMessageFlag = bSubMessageFlag;
    }
    
    public override bool GetSubMessageFlag() {
        return this.bSubMessageFlag;
    }
}
