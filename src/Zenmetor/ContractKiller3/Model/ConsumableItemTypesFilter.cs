namespace Zenmetor.ContractKiller3.Model{
}
