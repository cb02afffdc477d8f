/*
 * Serializes a reply of an int errCode, two uint fields mailIndex and newMailCount, and a ushort
 * to and from a binary stream. GetLength, Save and Load follow one order after the optional
 * identifier. The sub-message flag decides whether that identifier is counted, written and
 * checked. Without a using for System.IO, the stream types are written with their full names.
 */
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_UseHPInMailBoxToC_2 : XDR.IMessage {
    public const int nMsgID = 230908106;
    private bool bSubMessageFlag;
    
    public int errCode;
    
    public uint mailIndex;
        
    public uint newMailCount;
    
    public ushort hp;
    
    public XXP_LINEPANGPANG_UseHPInMailBoxToC_2() {
        this.bSubMessageFlag = false;
    }
    
    public override int GetID() {
        return nMsgID;
    }
    
    public override string GetName() {
        return "XXP_LINEPANGPANG_UseHPInMailBoxToC_2";
    }
    
    public override int GetLength() {
        int nSize = 0;
        // Only the identifier depends on the flag; the four field sizes are always added.
        if ( !bSubMessageFlag ) {
            nSize += Serializer.GetIntLength(nMsgID);
        }
        nSize += XDR.Translator.Serializer.GetIntLength(this.errCode);
        nSize += XDR.Translator.Serializer.GetUIntLength(this.mailIndex);
        nSize += XDR.Translator.Serializer.GetUIntLength(this.newMailCount);
        nSize += XDR.Translator.Serializer.GetUShortLength(this.hp);
        return nSize;
    }
    
    public override void Save(System.IO.BinaryWriter stream) {
        if ( !bSubMessageFlag ) {
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
        }
        XDR.Translator.Serializer.SaveInt(stream, this.errCode);
        XDR.Translator.Serializer.SaveUInt(stream, this.mailIndex);
        XDR.Translator.Serializer.SaveUInt(stream, this.newMailCount);
        XDR.Translator.Serializer.SaveUShort(stream, this.hp);
    }
    
    public override void Load(System.IO.BinaryReader stream) {
        if ( !bSubMessageFlag ) {
            // The identifier is read and converted from network order before the comparison, so
            // those four bytes are gone from the stream even when the exception is thrown.
            int msgID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            if ( msgID != nMsgID ) {
                throw new XDR.XDRException("XXP_LINEPANGPANG_UseHPInMailBoxToC_2.Load() - Invalid message identifier");
            }
        }
        this.errCode = XDR.Translator.Serializer.LoadInt(stream);
        this.mailIndex = XDR.Translator.Serializer.LoadUInt(stream);
        this.newMailCount = XDR.Translator.Serializer.LoadUInt(stream);
        // The final field is read as ushort to match SaveUShort and GetUShortLength above.
        this.hp = XDR.Translator.Serializer.LoadUShort(stream);
    }
    
    public override void SetSubMessageFlag(bool bSubMessageFlag) {
        this.bSubMessageFlag = bSubMessageFlag;
    }
    
    public override bool GetSubMessageFlag() {
        return this.bSubMessageFlag;
    }
}
