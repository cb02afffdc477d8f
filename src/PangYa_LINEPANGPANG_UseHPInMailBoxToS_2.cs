/*
 * Carries userNo, mailIndex and mailID in the same order and sizes as
 * PangYa_LINEPANGPANG_GiveHPInMailBoxToS_2, so on the wire only the leading ID tells the two
 * apart. Save writes the ID and fields big-endian, Load checks the ID and reads the fields in the
 * same order, and GetLength sums what Save writes.
 */
using System.Net;
using XDR;
using XDR.Translator;

namespace PangYa_LINEPANGPANG_V3;

public sealed class PangYa_LINEPANGPANG_UseHPInMailBoxToS_2 : XDR.IMessage {
    public const int nMsgID = 127265274;
    private bool bSubMessageFlag;
    
    public long userNo;
    
    public uint mailIndex;
    
    public long mailID;
    
    public PangYa_LINEPANGPANG_UseHPInMailBoxToS_2() {
        this.bSubMessageFlag = false;
    }
    
    public override int GetID() {
        return nMsgID;
    }
    
    public override string GetName() {
        return "PangYa_LINEPANGPANG_UseHPInMailBoxToS_2";
    }
    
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
    
    /// <summary>
    /// With the flag clear the stream gets 24 bytes: 4 for the ID, then 8, 4 and 8 for userNo,
    /// mailIndex and mailID. A mailIndex above int.MaxValue goes out as its same four bytes through
    /// SaveUInt.
    /// </summary>
    public override void Save(System.IO.BinaryWriter stream) {
        if ( !bSubMessageFlag ) {
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
        }
        XDR.Translator.Serializer.SaveLong(stream, this.userNo);
        XDR.Translator.Serializer.SaveUInt(stream, this.mailIndex);
        XDR.Translator.Serializer.SaveLong(stream, this.mailID);
    }
    
    public override void Load(System.IO.BinaryReader stream) {
        if ( !bSubMessageFlag ) {
            int msgID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            if ( msgID != nMsgID ) {
                throw new XDR.XDRException("PangYa_LINEPANGPANG_UseHPInMailBoxToS_2.Load() - Invalid message identifier");
            }
        }
        this.userNo = XDR.Translator.Serializer.LoadLong(stream);
        this.mailIndex = XDR.Translator.Serializer.LoadUInt(stream);
        this.mailID = XDR.Translator.Serializer.LoadLong(stream);
    }
    
    /// <summary>
    /// Serializer sets this to true when it nests the message and never clears it, so the instance
    /// keeps omitting its ID until false is set again.
    /// </summary>
    public override void SetSubMessageFlag(bool bSubMessageFlag) {
        this.bSubMessageFlag = bSubMessageFlag;
    }
    
    public override bool GetSubMessageFlag() {
        return this.bSubMessageFlag;
    }
}
