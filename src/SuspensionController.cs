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

    private RCC_CarControllerV3 Car => _car ? _car : _car = GetComponent<RCC_CarControllerV3>();

    private RCC_WheelCollider[] GetWheels(Axle axle)
    {
        return axle == Axle.Front
            ? new[] { Car.FrontLeftWheelCollider, Car.FrontRightWheelCollider }
            : new[] { Car.RearLeftWheelCollider, Car.RearRightWheelCollider };
    }

    public float GetParam(Axle axle, AxleParameter param)
    {
        var wheel = GetWheels(axle)[0];
        switch (param)
        {
            case AxleParameter.Camber:
                return wheel.camber;
            case AxleParameter.Height:
                return wheel.suspensionDistance;
            case AxleParameter.Force:
                return wheel.spring;
            case AxleParameter.Damp:
                return wheel.damper;
            default:
                return wheel.offset;
        }
    }

    public void SetParam(Axle axle, AxleParameter param, float value)
    {
        foreach (var wheel in GetWheels(axle))
        {
            switch (param)
            {
                case AxleParameter.Camber:
                    wheel.camber = value;
                    break;
                case AxleParameter.Height:
                    wheel.suspensionDistance = value;
                    break;
                case AxleParameter.Force:
                    wheel.spring = value;
                    break;
                case AxleParameter.Damp:
                    wheel.damper = value;
                    break;
                default:
                    wheel.offset = value;
                    break;
            }
        }
    }

    public void SetEnableConfig(byte saveVersion, byte[] data) => SetConfig(saveVersion, data);

    /// <summary>
    /// One float per axle and parameter, in enum order.
    /// </summary>
    public void SetConfig(byte saveVersion, byte[] data)
    {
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
        return stream.ToArray();
    }
}
