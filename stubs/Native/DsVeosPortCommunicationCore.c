/*
 * Stand-in for the platform's native core DsVeosPortCommunicationCore, which is not to be had here.
 * It builds the runtime data of the VPUs and their communication buffers and answers the
 * component's queries. In the platform the VPUs run in the simulator and write their node states
 * into the runtime data; Simulator_SetNodeState plays that part of the simulator.
 */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* 16 bytes, big-endian. */
typedef struct
{
    uint8_t bytes[16];
} BoostUuid;

typedef struct
{
    BoostUuid VpuId;
    uint64_t UpdateTimestamp;
    uint32_t BlockedInputPortAccessIndex;
    uint8_t InProgressFlag;
    uint8_t DisconnectedFlag;
} NodeState;

typedef struct
{
    uint16_t OutputAccessIndex;
    uint16_t InputAccessIndex;
} PortConnection;

/* The offset of the VPU in the builder's list. */
typedef struct
{
    int offset;
} VpuHandle;

typedef struct
{
    uint32_t accessIndex;
    int8_t flags;
    int8_t dataType;
    uint32_t elementCount;
    double *initialValues;
} Port;

typedef struct
{
    BoostUuid id;
    int32_t flags;
    int outPortsCount, inPortsCount;
    Port *outPorts, *inPorts;
} Vpu;

typedef struct
{
    int outVpu, inVpu;
    bool isBlocking;
    int count;
    PortConnection *connections;
} ComBuffer;

typedef struct
{
    int vpusCount, comBuffersCount;
    Vpu *vpus;
    ComBuffer *comBuffers;
} RuntimeDataBuilder;

/* Every runtime data that is not deleted is listed, so that the simulator finds it by session id. */
typedef struct RuntimeData
{
    BoostUuid sessionId;
    RuntimeDataBuilder layout;
    NodeState *nodes;
    struct RuntimeData *next;
} RuntimeData;

static RuntimeData *runtimeDataList;

static void FreeLayout(RuntimeDataBuilder *layout)
{
    for (int v = 0; v < layout->vpusCount; v++)
    {
        for (int p = 0; p < layout->vpus[v].inPortsCount; p++)
        {
            free(layout->vpus[v].inPorts[p].initialValues);
        }

        free(layout->vpus[v].outPorts);
        free(layout->vpus[v].inPorts);
    }

    for (int b = 0; b < layout->comBuffersCount; b++)
    {
        free(layout->comBuffers[b].connections);
    }

    free(layout->vpus);
    free(layout->comBuffers);
}

static int FindVpu(const RuntimeData *runtimeData, const BoostUuid *vpuId)
{
    for (int v = 0; v < runtimeData->layout.vpusCount; v++)
    {
        if (memcmp(&runtimeData->layout.vpus[v].id, vpuId, sizeof(BoostUuid)) == 0)
        {
            return v;
        }
    }

    return -1;
}

RuntimeDataBuilder *RuntimeDataBuilder_Create(void)
{
    return calloc(1, sizeof(RuntimeDataBuilder));
}

void RuntimeDataBuilder_Delete(RuntimeDataBuilder *builder)
{
    FreeLayout(builder);
    free(builder);
}

VpuHandle RuntimeDataBuilder_AddVpu(RuntimeDataBuilder *builder, BoostUuid vpuId, int32_t flags, int outPortsCount, int inPortsCount)
{
    builder->vpus = realloc(builder->vpus, (builder->vpusCount + 1) * sizeof(Vpu));
    Vpu *vpu = &builder->vpus[builder->vpusCount];
    *vpu = (Vpu){ .id = vpuId, .flags = flags };
    vpu->outPorts = calloc(outPortsCount, sizeof(Port));
    vpu->inPorts = calloc(inPortsCount, sizeof(Port));
    return (VpuHandle){ builder->vpusCount++ };
}

void RuntimeDataBuilder_AddOutPort(RuntimeDataBuilder *builder, VpuHandle vpu, uint32_t accessIndex, int8_t flags, int8_t elementDataType, uint32_t elementCount)
{
    Vpu *owner = &builder->vpus[vpu.offset];
    owner->outPorts[owner->outPortsCount++] = (Port){ accessIndex, flags, elementDataType, elementCount, NULL };
}

/* The initial values, one per element, are copied; none are given where the pointer is null. */
void RuntimeDataBuilder_AddInPort(RuntimeDataBuilder *builder, VpuHandle vpu, uint32_t accessIndex, int8_t flags, int8_t elementDataType, uint32_t elementCount, const double *initialValues)
{
    Vpu *owner = &builder->vpus[vpu.offset];
    Port *port = &owner->inPorts[owner->inPortsCount++];
    *port = (Port){ accessIndex, flags, elementDataType, elementCount, NULL };
    if (initialValues != NULL)
    {
        port->initialValues = malloc(elementCount * sizeof(double));
        memcpy(port->initialValues, initialValues, elementCount * sizeof(double));
    }
}

void RuntimeDataBuilder_AddComBuffer(RuntimeDataBuilder *builder, VpuHandle outVpu, VpuHandle inVpu, bool isBlocking, const PortConnection *connections, int count)
{
    builder->comBuffers = realloc(builder->comBuffers, (builder->comBuffersCount + 1) * sizeof(ComBuffer));
    ComBuffer *buffer = &builder->comBuffers[builder->comBuffersCount++];
    *buffer = (ComBuffer){ outVpu.offset, inVpu.offset, isBlocking, count, malloc(count * sizeof(PortConnection)) };
    memcpy(buffer->connections, connections, count * sizeof(PortConnection));
}

void RuntimeData_Reset(RuntimeData *runtimeData)
{
    for (int v = 0; v < runtimeData->layout.vpusCount; v++)
    {
        runtimeData->nodes[v] = (NodeState){ .VpuId = runtimeData->layout.vpus[v].id, .BlockedInputPortAccessIndex = UINT32_MAX };
    }
}

/* The builder's layout moves into the runtime data; the builder is left empty. */
RuntimeData *RuntimeDataBuilder_Finish(RuntimeDataBuilder *builder)
{
    RuntimeData *runtimeData = calloc(1, sizeof(RuntimeData));
    runtimeData->layout = *builder;
    *builder = (RuntimeDataBuilder){ 0 };
    runtimeData->nodes = malloc(runtimeData->layout.vpusCount * sizeof(NodeState));
    RuntimeData_Reset(runtimeData);

    /* A random (version 4) uuid. */
    FILE *random = fopen("/dev/urandom", "rb");
    fread(runtimeData->sessionId.bytes, 1, sizeof(BoostUuid), random);
    fclose(random);
    runtimeData->sessionId.bytes[6] = (runtimeData->sessionId.bytes[6] & 0x0F) | 0x40;
    runtimeData->sessionId.bytes[8] = (runtimeData->sessionId.bytes[8] & 0x3F) | 0x80;

    runtimeData->next = runtimeDataList;
    runtimeDataList = runtimeData;
    return runtimeData;
}

void RuntimeData_Delete(RuntimeData *runtimeData)
{
    RuntimeData **link = &runtimeDataList;
    while (*link != runtimeData)
    {
        link = &(*link)->next;
    }

    *link = runtimeData->next;
    FreeLayout(&runtimeData->layout);
    free(runtimeData->nodes);
    free(runtimeData);
}

BoostUuid RuntimeData_GetSessionId(const RuntimeData *runtimeData)
{
    return runtimeData->sessionId;
}

int RuntimeData_GetNodesCount(const RuntimeData *runtimeData)
{
    return runtimeData->layout.vpusCount;
}

void RuntimeData_GetNodeState(const RuntimeData *runtimeData, int nodeIndex, NodeState *state)
{
    *state = runtimeData->nodes[nodeIndex];
}

bool RuntimeData_ContainsVpu(const RuntimeData *runtimeData, const BoostUuid *vpuId)
{
    return FindVpu(runtimeData, vpuId) >= 0;
}

bool RuntimeData_HasBlockingCommunication(const RuntimeData *runtimeData)
{
    for (int b = 0; b < runtimeData->layout.comBuffersCount; b++)
    {
        if (runtimeData->layout.comBuffers[b].isBlocking)
        {
            return true;
        }
    }

    return false;
}

/* Finds the buffer into the VPU that has a connection to the input access index. */
bool RuntimeData_GetConnectedOutPort(const RuntimeData *runtimeData, const BoostUuid *inVpuId, uint32_t inAccessIndex, BoostUuid *outVpuId, uint32_t *outAccessIndex)
{
    int inVpu = FindVpu(runtimeData, inVpuId);
    for (int b = 0; b < runtimeData->layout.comBuffersCount; b++)
    {
        const ComBuffer *buffer = &runtimeData->layout.comBuffers[b];
        for (int c = 0; buffer->inVpu == inVpu && c < buffer->count; c++)
        {
            if (buffer->connections[c].InputAccessIndex == inAccessIndex)
            {
                *outVpuId = runtimeData->layout.vpus[buffer->outVpu].id;
                *outAccessIndex = buffer->connections[c].OutputAccessIndex;
                return true;
            }
        }
    }

    return false;
}

/* The simulator's entry: writes the node state of one VPU of the runtime data with that session id. */
bool Simulator_SetNodeState(const BoostUuid *sessionId, const BoostUuid *vpuId, uint64_t updateTimestamp, uint32_t blockedInputPortAccessIndex, bool inProgress, bool disconnected)
{
    for (RuntimeData *runtimeData = runtimeDataList; runtimeData != NULL; runtimeData = runtimeData->next)
    {
        int v;
        if (memcmp(&runtimeData->sessionId, sessionId, sizeof(BoostUuid)) == 0 && (v = FindVpu(runtimeData, vpuId)) >= 0)
        {
            runtimeData->nodes[v] = (NodeState){ *vpuId, updateTimestamp, blockedInputPortAccessIndex, inProgress, disconnected };
            return true;
        }
    }

    return false;
}
