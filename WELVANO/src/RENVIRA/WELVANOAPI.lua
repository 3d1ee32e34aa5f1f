-- The profiler's Lua API. LuaManager loads it into the Lua state and WELVANOEngineProxy calls these
-- functions; each record is printed as one line.

local supportedTypes = {}
local samples = {}
local registered = {}
local kinds = { "float", "bool", "int" }

function APIInit(...)
    supportedTypes = { ... }
    local names = {}
    for i, t in ipairs(supportedTypes) do
        names[i] = t.FullName
    end
    print("WELVANO init, supported types: " .. table.concat(names, ", "))
end

function APIPushSample(name)
    samples[#samples + 1] = { name = name, start = os.clock() }
end

function APIPopSample()
    local sample = table.remove(samples)
    if sample then
        print(string.format("WELVANO sample %s %.3f ms", sample.name, (os.clock() - sample.start) * 1000))
    end
end

function APILogValue(name, value, kind)
    print("WELVANO value " .. kinds[kind] .. " " .. name .. " = " .. tostring(value))
end

function APILogValueV(name, x, y, z)
    print("WELVANO value vector3 " .. name .. " = (" .. x .. ", " .. y .. ", " .. z .. ")")
end

function APIRegister(registerValue)
    registered[#registered + 1] = registerValue
    local value = registerValue:GetValue()
    local parts = {}
    for i = 0, value.Length - 1 do
        parts[#parts + 1] = tostring(value[i])
    end
    local instance = registerValue.instanceName and (" (" .. registerValue.instanceName .. ")") or ""
    print("WELVANO register " .. registerValue.typeName .. "." .. registerValue.fieldName .. instance .. " every " .. registerValue.updateInterval .. "s = " .. table.concat(parts, ", "))
end
