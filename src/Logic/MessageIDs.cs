/*
 * Lists message identifiers as decimal enum values. Every value except 16, 17 and 18 equals a
 * MessageID constant; for example, Transmit_Ch1 41 equals Channel1.Send 0x29.
 */
namespace MediaConverterPCApp.Logic
{
  public enum MessageIDs
  {
    Read_T1REG = 1,

    Write_Config_Ch1 = 2,
    Read_Config_Ch2 = 11,
    Write_Config_Ch2 = 12,

    Read_SQI = 16,
    Do_CableTest = 17,
    WriteMasterSlave = 18,

    Start_Ch1 = 21,
    Stop_Ch1 = 22,
    Start_Ch2 = 31,
    Stop_Ch2 = 32,

    Transmit_Ch1 = 41,
    Transmit_Slow_Ch1 = 42,
    Transmit_Ch2 = 51,
    Transmit_Slow_Ch2 = 52,

    Load_Config = 60,
    Save_Config = 61,
    Load_Default_Config = 62,

    Write_CAN_Config = 81,
    Read_RxID = 84,
    Write_RxID = 85,
    Read_TxID = 86,
    Write_TxID = 87,

    Read_SN_Info = 90,
    Read_SW_Info = 92,
    Read_Status = 93,
  }
}
