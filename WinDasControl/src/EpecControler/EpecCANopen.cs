/*
 * Writes a PrivatorDataBlock to one CANopen node. OD_Write turns each entry into an ObjectData for
 * the node ID fixed at construction, with a write command chosen from the entry's command byte. It
 * then passes the whole batch to a CANObjectEditor on the given port in a single call and returns
 * that editor's result.
 */
using System;
using CANopen;
using WinDasControl.PrivatorControler;

namespace EpecCANopen.EpecCANUploader
{
    /// <summary>
    /// CANObjectEditor를 통해 한 노드에 PrivatorDataBlock을 SDO로 쓴다.
    /// </summary>
    public class EpecCANopen : IDisposable
    {
        private CANObjectEditor editor;
        private uint nodeID;

        public EpecCANopen(CANopenPort Port, uint NodeID)
        {
            editor = new CANObjectEditor(Port);
            nodeID = NodeID;
        }

        /// <summary>
        /// PrivatorDataBlock의 각 항목을 노드에 쓴다. WaitAck이면 노드의 응답을 기다린다.
        /// </summary>
        public bool OD_Write(PrivatorDataBlock Block, bool WaitAck)
        {
            ObjectDataBlock param = new ObjectDataBlock();
            foreach (PrivatorData data in Block.PrivatorData)
            {
                // The node comes from the constructor, not from the entry's CANID, and the type is
                // DINT whatever the entry's width.
                ObjectData objectData = new ObjectData(nodeID, data.PrivatorIndex.IndexHigh, data.PrivatorIndex.IndexLow,
                    data.PrivatorIndex.SubIndex, ObjectDataType.DINT, data.Data);
                objectData.ObjectCommand = WriteCommand((PrivatorObjectCommand)data.ObjectCommand);
                param.Add(objectData);
            }
            return editor.OD_Write(param, WaitAck);
        }

        // OD_Write는 쓰기만 한다
        private static ObjectCommand WriteCommand(PrivatorObjectCommand command)
        {
            switch (command)
            {
                case PrivatorObjectCommand.ObjectWrite_8Bit: return ObjectCommand.ObjectWirte_8Bit;
                case PrivatorObjectCommand.ObjectWrite_16Bit: return ObjectCommand.ObjectWirte_16Bit;
                case PrivatorObjectCommand.ObjectWrite_24Bit: return ObjectCommand.ObjectWirte_24Bit;
                // Any other value becomes a 32-bit write, including a byte outside the enum after
                // the cast.
                default: return ObjectCommand.ObjectWirte_32Bit;
            }
        }

        public void Dispose()
        {
            // This only drops the editor, so a later OD_Write throws NullReferenceException.
            editor = null;
        }
    }
}
