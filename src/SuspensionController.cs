/*
 * Exposes each axle's suspension values as floats on the car's RCC wheel colliders and turns them
 * into bytes and back. Param returns a ref to the matching collider field, so one switch serves
 * both reading and writing. GetParam reads only the first wheel of the axle, while SetParam writes
 * both. GetConfig and SetConfig walk the axles and parameters in the same enum order, and that
 * order is the byte layout.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads and sets each axle's suspension on the car's wheel colliders; both wheels of an axle
/// share the values.
/// </summary>
public class SuspensionController : TuningSingelton<SuspensionController>, ITuning
{
    private RCC_CarControllerV3 _car;

    /// <summary>
    /// The car is looked up once and cached; Unity's null check on a destroyed component fetches it
    /// again.
    /// </summary>
    private RCC_CarControllerV3 Car => _car ? _car : _car = GetComponent<RCC_CarControllerV3>();

    private RCC_WheelCollider[] GetWheels(Axle axle)
    {
        // Any axle other than Front is treated as the rear axle.
        return axle == Axle.Front
            ? new[] { Car.FrontLeftWheelCollider, Car.FrontRightWheelCollider }
            : new[] { Car.RearLeftWheelCollider, Car.RearRightWheelCollider };
    }

    /// <summary>
    /// The default branch serves Offset and any parameter not listed.
    /// </summary>
    private static ref float Param(RCC_WheelCollider wheel, AxleParameter param)
    {
        switch (param)
        {
            case AxleParameter.Camber:
                return ref wheel.camber;
            case AxleParameter.Height:
                return ref wheel.suspensionDistance;
            case AxleParameter.Force:
                return ref wheel.spring;
            case AxleParameter.Damp:
                return ref wheel.damper;
            default:
                return ref wheel.offset;
        }
    }

    public float GetParam(Axle axle, AxleParameter param)
    {
        // Only the left wheel is read, so it stands for the whole axle when both wheels were set
        // through SetParam.
        return Param(GetWheels(axle)[0], param);
    }

    public void SetParam(Axle axle, AxleParameter param, float value)
    {
        foreach (var wheel in GetWheels(axle))
            Param(wheel, param) = value;
    }

    public void SetEnableConfig(byte saveVersion, byte[] data) => SetConfig(saveVersion, data);

    /// <summary>
    /// One float per axle and parameter, in enum order.
    /// </summary>
    public void SetConfig(byte saveVersion, byte[] data)
    {
        // saveVersion is not used. The data needs one 4-byte float per axle and parameter; with
        // two axles and five parameters that is 40 bytes, and shorter data makes ReadSingle throw
        // EndOfStreamException after the earlier values were already set.
        using (var reader = new BinaryReader(new MemoryStream(data)))
        {
            foreach (Axle axle in Enum.GetValues(typeof(Axle)))
                foreach (AxleParameter param in Enum.GetValues(typeof(AxleParameter)))
                    SetParam(axle, param, reader.ReadSingle());
        }
    }

    public byte[] GetConfig()
    {
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
        {
            foreach (Axle axle in Enum.GetValues(typeof(Axle)))
                foreach (AxleParameter param in Enum.GetValues(typeof(AxleParameter)))
                    writer.Write(GetParam(axle, param));
        }
        // MemoryStream.ToArray still works after the writer has closed the stream.
        return stream.ToArray();
    }
}
