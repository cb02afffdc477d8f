/*
 * Serializes a reply of four fields: a signed errCode, two unsigned ints and an unsigned short.
 * The message ID goes first unless the sub-message flag is set. GetLength, Save and Load treat the
 * fields in the same order through matching Serializer calls. The ID check sits in an explicit
 * block in Load.
 */
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_GiveHPInMailBoxToC_2 : XDR.IMessage {
    public const int nMsgID = 7896794;
    /// <summary>
    /// When true, Save omits the leading ID and Load does not expect it. Both sides must hold the
    /// same setting.
    /// </summary>
    private bool bSubMessageFlag;
    
    public int errCode;
    
    public uint mailIndex;
    
    public uint newMailCount;
    
    public ushort hp;
    
    public XXP_LINEPANGPANG_GiveHPInMailBoxToC_2() {
        bSubMessageFlag = false;
    }
    
    public override int GetID() {
        return nMsgID;
    }
    
    public override string GetName() {
        return "XXP_LINEPANGPANG_GiveHPInMailBoxToC_2";
    }
    
    public override int GetLength() {
        // The ID size is added only when Save will actually write it.
        int nSize = 0;
        if ( !bSubMessageFlag ) {
            nSize += Serializer.GetIntLength(nMsgID);
        }
        nSize += XDR.Translator.Serializer.GetIntLength(this.errCode);
        nSize += XDR.Translator.Serializer.GetUIntLength(this.mailIndex);
        nSize += XDR.Translator.Serializer.GetUIntLength(this.newMailCount);
        // hp uses the UShort pair, so only values from 0 to 65535 can travel in this field.
        nSize += XDR.Translator.Serializer.GetUShortLength(this.hp);
        return nSize;
    }
    
    public override void Save(System.IO.BinaryWriter stream) {
        if ( !bSubMessageFlag ) {
           // The ID is converted to big-endian before BinaryWriter writes its 4 bytes.
           stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
        }
        XDR.Translator.Serializer.SaveInt(stream, this.errCode);
        XDR.Translator.Serializer.SaveUInt(stream, this.mailIndex);
        XDR.Translator.Serializer.SaveUInt(stream, this.newMailCount);
        XDR.Translator.Serializer.SaveUShort(stream, this.hp);
    }
    
    public override void Load(System.IO.BinaryReader stream) {
        if ( !bSubMessageFlag ) {
            // The ID is read only when the flag is off. A mismatch throws before errCode or any
            // later field changes.
            int msgID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            if ( msgID != nMsgID ) {
                throw new XDR.XDRException("XXP_LINEPANGPANG_GiveHPInMailBoxToC_2.Load() - Invalid message identifier");
            }
        }
        // Read order must stay errCode, mailIndex, newMailCount, hp, exactly as Save writes them.
        // The two adjacent UInt fields would silently swap if reordered.
        this.errCode = XDR.Translator.Serializer.LoadInt(stream);
        this.mailIndex = XDR.Translator.Serializer.LoadUInt(stream);
        this.newMailCount = XDR.Translator.Serializer.LoadUInt(stream);
        this.hp = XDR.Translator.Serializer.LoadUShort(stream);
    }
    
    public override void SetSubMessageFlag(bool bSubMessageFlag) {
        this.bSubMessageFlag = bSubMessageFlag;
    }
    
    public override bool GetSubMessageFlag() {
        return this.bSubMessageFlag;
    }
}
